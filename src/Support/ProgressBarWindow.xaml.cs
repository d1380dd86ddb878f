using System.Windows;

namespace Pelleren.Support
{
    /// <summary>
    /// Interaction logic for ProgressBarWindow.xaml
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        private bool cancelProgressBar;

        /// <summary>
        /// Construct a ProgressBarWindow
        /// </summary>
        /// <param name="message">Title message</param>
        public ProgressBarWindow(string message)
        {
            InitializeComponent();
            Title = message;

            cancelButton.Click += OnCancelButtonClicked;
        }

        /// <summary>
        /// Get the cancel progress bar flag
        /// </summary>
        public bool CancelProgressBar
        {
            get { return cancelProgressBar; }
        }

        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only a flag is set; the caller must poll CancelProgressBar between steps to stop the
            // work.
            cancelProgressBar = true;
        }


        /// <summary>
        /// Set the progress bar percentage
        /// </summary>
        /// <param name="value"></param>
        public void UpdateProgressBarPercentage(int value)
        {
            percentageProgressBar.Value = value;
            percentageTextBlock.Text = value.ToString() + "%";

            UpdateLayout();
            // DoEvents pumps the message queue so the bar redraws and Cancel clicks get through
            // while the caller keeps the UI thread busy; it also lets other input re-enter.
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
