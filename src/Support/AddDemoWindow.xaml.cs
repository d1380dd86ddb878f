using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Pelleren.Support
{
    /// <summary>
    /// Interaction logic for AddDemoWindow.xaml
    /// </summary>
    public partial class AddDemoWindow : Window
    {
        // Inverter info
        private string ivtType;
        private string ivtVersion;
        private string ivtPowerRating;

        /// <summary>
        /// Construct a AddDemoWindow
        /// </summary>
        /// <param name="family">Family list</param>
        /// <param name="versions">Version list</param>
        /// <param name="inverterList">inverter list</param>
        public AddDemoWindow(List<string> family, List<string> versions, List<KeyValuePair<string, uint>> inverterList)
        {
            InitializeComponent();

            // Load family into family combobox
            foreach (string item in family)
            {
                familyComboBox.Items.Add(item);
            }

            // Set the combobox to index 0
            if (family.Count > 0)
                familyComboBox.SelectedIndex = 0;

            // Sort version in descending order
            versions.Sort((x, y) => -x.CompareTo(y));

            // Load version into version combobox
            foreach (string item in versions)
            {
                versionComboBox.Items.Add(item);
            }

            // Set the combobox to index 0
            if (versions.Count > 0)
                versionComboBox.SelectedIndex = 0;

            // Load inverter name into combobox
            foreach (var item in inverterList)
            {
                inverterComboBox.Items.Add(item.Key);
            }

            // Set combobox to index 0
            inverterComboBox.SelectedIndex = 0;

            addButton.Click += OnAddButtonClicked;
        }

        private void OnAddButtonClicked(object sender, RoutedEventArgs e)
        {
            // Values are captured only on Add; closing by other means leaves all three properties
            // null.
            ivtType = familyComboBox.SelectedItem as string;
            ivtVersion = versionComboBox.SelectedItem as string;
            ivtPowerRating = inverterComboBox.SelectedItem as string;

            // Setting DialogResult closes a modal dialog by itself; it throws if the window was
            // not shown with ShowDialog.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Get inverter type
        /// </summary>
        public string IvtType
        {
            get { return ivtType; }
        }

        /// <summary>
        /// Get inverter version
        /// </summary>
        public string IvtVersion
        {
            get { return ivtVersion; }
        }

        /// <summary>
        /// Get inverter power rating
        /// </summary>
        public string IvtPowerRating
        {
            get { return ivtPowerRating; }
        }
    }
}
