/*
 * Sorts and groups the measurement grid when a column header is clicked, and lets a checkbox in a
 * group header select every item in that group. Each header click clears the sort arrows on the
 * other two columns and flips its own arrow. It then re-sorts the grid's default collection view
 * by one property and groups the rows by that same property.
 */
using DadexModels.Model;
using DateTimeConverter = VelvaNix.Converter.DateTimeConverter;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Data;
using SELROVIA.Modbus.Devices;
using MqttCommunication.Devices;

namespace VelvaNix.View.Management
{
    /// <summary>
    /// Interaction logic for MeasurementListView.xaml
    /// </summary>
    public partial class MeasurementListView : UserControl
    {
        public MeasurementListView()
        {
            
            InitializeComponent();
            // The date arrow starts as descending, so the first click on the date header flips it
            // to ascending, which matches the first sort applied to the view.
            dateColumn.SortDirection = ListSortDirection.Descending;
        }
        /// <summary>
        /// Toggles the sort on the default view of the grid's items. If an ascending sort on this
        /// property is already present, the sort becomes descending; otherwise, including when
        /// another property was sorted before, it becomes ascending. For example, clicks on Info
        /// give ascending, then descending, then ascending. Grouping is rebuilt each time with the
        /// same property and the optional converter.
        /// </summary>
        private void SetDescriptionsByPropery(String propertyname, IValueConverter converter = null)
        {

            var sortDesc = new SortDescription(propertyname, ListSortDirection.Descending);
            var sortAsc = new SortDescription(propertyname, ListSortDirection.Ascending);

            ICollectionView view = CollectionViewSource.GetDefaultView(measureGrid.ItemsSource);

            view.GroupDescriptions.Clear();
            if (view.SortDescriptions.Contains(sortAsc))
            {
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(sortDesc);

            }
            else
            {
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(sortAsc);
            }
            view.GroupDescriptions.Add(new PropertyGroupDescription(propertyname, converter));
        }
        /// <summary>
        /// Flips only the header arrow: ascending becomes descending, and descending or no arrow
        /// becomes ascending.
        /// </summary>
        private void SetSortDirection(DataGridTemplateColumn column)
        {
            if (column.SortDirection == ListSortDirection.Ascending)
                column.SortDirection = ListSortDirection.Descending;
            else
                column.SortDirection = ListSortDirection.Ascending;
        }
        private void DateColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            this.fuelColumn.SortDirection = this.infoColumn.SortDirection = null;
            SetSortDirection(dateColumn);
            // Groups by the date part of MeasurementDate, turned into group keys by
            // DateTimeConverter.
            SetDescriptionsByPropery("MeasurementDate.Date", new DateTimeConverter());
        }
        private void InfoColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            this.fuelColumn.SortDirection = this.dateColumn.SortDirection = null;
            SetSortDirection(infoColumn);
            SetDescriptionsByPropery("Info");
        }
        private void FuelColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            infoColumn.SortDirection = this.dateColumn.SortDirection = null;
            SetSortDirection(fuelColumn);
            SetDescriptionsByPropery("FuelName");
        }

        /// <summary>
        /// The checkbox sits in a group header, so its DataContext is the CollectionViewGroup. Its
        /// checked state is copied to the IsSelected property of each item of the three known
        /// types. Items of any other type are left alone.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                var group = cb.DataContext as CollectionViewGroup;
                if (group != null)
                {
                    foreach (var item in group.Items)
                    {
                        if(item is MeasurementDateContainer measureDate)
                        {
                            measureDate.IsSelected = cb.IsChecked.Value;
                        }
                        else if(item is BaseSavedModbusDevice modbusDevice)
                        {
                            modbusDevice.IsSelected = cb.IsChecked.Value;
                        }
                        else if (item is BaseMqttDevice mqttDevice)
                        {
                            mqttDevice.IsSelected = cb.IsChecked.Value;
                        }
                    }
                }
            }
        }
    }
}
