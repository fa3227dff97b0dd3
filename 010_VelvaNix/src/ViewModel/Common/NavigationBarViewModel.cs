/*
 * Holds the five navigation entries and the current selection. Any assignment to SelectedItem also
 * broadcasts a string under the "MeasurementStopped" token. Messenger handlers change the
 * selection for help requests by list position and for multi-measurement requests by localized
 * name, so the entry order built in the constructor matters.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelvaNix.ViewModel.Common
{
    public class NavigationBarViewModel : ViewModelBase
    {
        #region Fields
        private NavigationItem _selectedItem;
        #endregion

        #region Properties

        /// <summary>
        /// The constructor fixes the order: 0 live measurements, 1 data storage, 2 management, 3
        /// settings, 4 Help.
        /// </summary>
        public ObservableCollection<NavigationItem> Items { get; private set; }
        public NavigationItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                Set(ref _selectedItem, value);
                // Runs after every assignment, including when Set returns false because the value
                // is unchanged.
                Messenger.Default.Send<string>("dummydata", "MeasurementStopped");
            }
        }
        #endregion

        public NavigationBarViewModel()
        {
            MessengerInstance.Register<string>(this, "HELP", (msg) =>
            {
                // Contains is case-sensitive. "open" selects index 4 (Help); any other text, such
                // as "close", selects index 3 (Settings).
                SelectedItem = msg.Contains("open") ? Items[4] : Items[3];
            });

            MessengerInstance.Register<string>(this, "MultiMeasurementRequest", (msg) =>
            {
                // Finds the entry by its localized resource name. It is selected only when
                // IsActive is true, which for data storage follows the license flag.
                NavigationItem item = Items.FirstOrDefault(navigationItem => navigationItem.Name.Equals(Properties.Resources.DataStorage));
                if (item != null && item.IsActive)
                {
                    SelectedItem = item;
                }
            });

            // Data storage's IsActive reads LicenseLimitationModel.IsDatastorageActive once, at
            // construction. Help is created inactive.
            ObservableCollection<NavigationItem> navigationItems = new ObservableCollection<NavigationItem>
            {
                new NavigationItem()
                {
                    Name = Properties.Resources.LiveMeasurements,
                    IsActive = true
                },
                new NavigationItem()
                {
                    Name = Properties.Resources.DataStorage,
                    IsActive = Model.LicenseLimitationModel.IsDatastorageActive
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
                },
            };

            Items = navigationItems;
        }
    }

    /// <summary>
    /// A plain data holder. Its auto-properties raise no change notifications, so later edits are
    /// not pushed to bindings.
    /// </summary>
    public class NavigationItem
    {
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
