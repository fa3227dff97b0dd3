/*
 * Fills the CSV separator combo box with readable names for each CSVSeparator value and keeps the
 * selection in step with the shared AppSettingsModel instance. Item indexes are treated as enum
 * values in both directions.
 */
using VelvaNix.Extension;
using VelvaNix.Model;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Settings
{
    /// <summary>
    /// Interaction logic for AppSettingsView.xaml
    /// </summary>
    public partial class AppSettingsView : UserControl
    {
        public AppSettingsView()
        {
            InitializeComponent();
        }

        private void CsvCommaSeparator_Loaded(object sender, RoutedEventArgs e)
        {
            var enumObj = from System.Enum en in System.Enum.GetValues(typeof(AppSettingsModel.CSVSeparator))
                          select new { ID = en };


            // Loaded can fire more than once, so items are added only when the list is empty. The
            // unbraced if guards the whole foreach.
            if (csvCommaSeparator.Items.Count == 0)
            foreach (var obj in enumObj)
            {
                var finalName = ((AppSettingsModel.CSVSeparator)obj.ID).ToFriendlyString();
                csvCommaSeparator.Items.Add(finalName);
            }

            ((ComboBox)sender).SelectedIndex = (int)AppSettingsModel.Instance.CommaSeparator;
        }

        private void CsvCommaSeparator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var index = ((ComboBox)sender).SelectedIndex;
            // The selected index is cast straight to the enum, so the item order must match the
            // enum's numeric values.
            AppSettingsModel.Instance.CommaSeparator = (AppSettingsModel.CSVSeparator)index;
        }
    }
}
