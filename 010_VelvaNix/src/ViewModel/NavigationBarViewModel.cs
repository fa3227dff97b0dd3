/*
 * Holds the five main navigation entries and the selected one. Help messages change the selection,
 * and each selection change broadcasts a MeasurementStopped message.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;
using VelvaNix.Model;

namespace VelvaNix.ViewModel
{
    public class NavigationBarViewModel : ViewModelBase
    {
        #region Properties

        public ObservableCollection<NavigationItem> Items { get; private set; }

        private NavigationItem _selectedItem;

        #endregion

        #region Constructor

        public NavigationBarViewModel()
        {
            // Messages under the "HELP" token select the Help entry (index 4) when their text
            // contains "open", and Settings (index 3) otherwise. These indexes rely on the order
            // of the list built below.
            MessengerInstance.Register<string>(this, "HELP", msg =>
           {
              SelectedItem = msg.Contains("open") ? Items[4] : Items[3];
           });

            // The data storage entry is active only when the license allows it, and Help starts
            // inactive.
            Items = new ObservableCollection<NavigationItem>
            {
                 new NavigationItem()
                {
                    Name = Properties.Resources.LiveMeasurements,
                    IsActive = true
                },
               new NavigationItem()
               {
                   Name = Properties.Resources.DataStorage,
                   IsActive = LicenseLimitationModel.IsDatastorageActive
               },
                new NavigationItem()
                {
                    Name = Properties.Resources.Management,
                    IsActive = true
                },
                new NavigationItem()
                {
                    Name = Properties.Resources.Settings,
                    IsActive = true
                },
                new NavigationItem()
                {
                    Name = "Help",
                    IsActive = false
                }
            };
        }

        #endregion

        #region Public Properties

        public NavigationItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                Set(ref _selectedItem, value);
                // Sent on each assignment, even when Set reports no change, so listeners react to
                // every navigation.
                Messenger.Default.Send<string>("dummydata", "MeasurementStopped");
            }
        }

        #endregion
    }
}
