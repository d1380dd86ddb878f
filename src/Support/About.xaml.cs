/*
 * Fills an about window's text blocks from application-wide string resources and turns the web
 * text block into a clickable link. The constructor must call InitializeComponent first so the
 * named text blocks exist, then it attaches mouse handlers: hovering recolours the link, and
 * clicking starts a process with the link's text. Version reads the entry assembly's informational
 * version and returns an empty string when there is no entry assembly or no such attribute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Reflection;

namespace Pelleren.Support
{
	/// <summary>
	/// Interaction logic for About.xaml
	/// </summary>
	public partial class About : Window
	{
		public About()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			this.companyTextBlock.Text = (string)Application.Current.FindResource("aboutWindowCompany");
			// FindResource throws if the key is missing, and the cast throws if the resource is
			// not a string, so each of these four keys must be defined as a string resource.
			this.verTextBlock.Text = "V" + (string)Application.Current.FindResource("softwareVersionNumber");
			this.copyrightTextBlock.Text = "  " + (string)Application.Current.FindResource("aboutWindowCopyRight");
			this.webTextBlock.Text = (string)Application.Current.FindResource("aboutWindowWeblink");

			// The handlers read the text block from sender, so they only work on TextBlock
			// instances.
			this.webTextBlock.MouseLeftButtonDown += OnWebsiteClick;
			this.webTextBlock.MouseEnter += OnWebsiteMouseEnter;
			this.webTextBlock.MouseLeave += OnWebsiteMouseLeave;
		}

        public string Version
        {
			get
			{
				string version = "";

                Assembly assembly = Assembly.GetEntryAssembly();
                if (assembly != null)
                {
                    // Only the first informational version attribute is used, and inherited
                    // attributes are ignored.
                    object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
                    if (attributes != null && attributes.Length > 0)
                    {
                        version = ((AssemblyInformationalVersionAttribute)attributes[0]).InformationalVersion;
                    }

                    if (string.IsNullOrEmpty(version))
                    {
                        version = "";
                    }
                }

				return version;
			}
        }

		private void OnWebsiteClick(object sender, RoutedEventArgs eventArguments)
		{
			TextBlock textBlock = (TextBlock)sender;

			try
			{
				// The displayed text is passed straight to Process.Start, so it must be something
				// the shell can open. Any failure is swallowed, so a bad link leaves the window
				// open with no message.
				Process.Start(textBlock.Text);
			}
			catch
			{
			}
		}

		private void OnWebsiteMouseEnter(object sender, RoutedEventArgs eventArguments)
		{
			TextBlock textBlock = (TextBlock)sender;
			textBlock.Foreground = Brushes.LightGreen;
		}

		private void OnWebsiteMouseLeave(object sender, RoutedEventArgs eventArguments)
		{
			TextBlock textBlock = (TextBlock)sender;
			textBlock.Foreground = Brushes.DarkBlue;
		}
	}
}
