/*
 * Drives a column-based browse view in which SelectedColumn, 0 to 3, tells how far the user has
 * drilled in. Customer and site selections arrive through inherited message registrations:
 * selecting a customer moves to column 1 and selecting a site to column 2. A measurement, saved
 * Modbus device or saved MQTT device moves to column 3, and a null one moves back to 2. Each
 * column change recomputes four visibility flags for large or small customer and site panels, and
 * re-evaluates two "not assigned" commands.
 */
using ClientModels.Models;
using DadexModels.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.Modbus.Devices;
using MqttCommunication.Devices;
using VelvaNix.Properties;
using System.Windows;
using System.Windows.Input;

namespace VelvaNix.ViewModel.Management
{
    public class ManagmentViewModel : SelectedCustomerAndSiteViewModel
    {
        private Visibility _largeCustomerVisibility;
        private Visibility _smallCustomerVisibility;
        private Visibility _largeSiteVisibility;
        private Visibility _smallSiteVisibility;
        /// <summary>
        /// Column 0 is reached by ShowAllCustomersCommand; 1 by a customer or ShowSitesCommand; 2
        /// by a site or ShowProtocolsCommand; 3 by a measurement or device message.
        /// </summary>
        private int _selectedColumn;

        /// <summary>
        /// These two are cached so RaiseCanExecuteChanged reaches the instance the view bound;
        /// every other command here is rebuilt on each read and keeps no state.
        /// </summary>
        private RelayCommand _showNotAssignedProtocolsCommand;
        private RelayCommand _showNotAssignedSitesCommand;

        /// <summary>
        /// Initializes a new instance of the ManagmentViewModel class.
        /// </summary>
        public ManagmentViewModel(string messageToken)
            : base(messageToken)
        {
            // _selectedColumn is already 0, so Set reports no change here. The visibility fields
            // are computed explicitly below.
            SelectedColumn = 0;
            CheckCustomerVisibility();
            CheckSiteVisibility();

            // A non-null measurement moves to column 3. A null one, such as the one GoBackCommand
            // sends, returns to column 2.
            MessengerInstance.Register<MeasurementDateContainer>(this, MessageToken, selectedMeasurement =>
            {
                if (selectedMeasurement != null)
                {
                    SelectedColumn = 3;
                }
                else
                {
                    SelectedColumn = 2;
                }
            });

            // Saved Modbus devices and, below, saved MQTT devices follow the same rule as
            // measurements.
            MessengerInstance.Register<BaseSavedModbusDevice>(this, MessageToken, savedModbusDevice =>
            {
                if (savedModbusDevice != null)
                {
                    SelectedColumn = 3;
                }
                else
                {
                    SelectedColumn = 2;
                }
            });

            MessengerInstance.Register<SavedMqttDevice>(this, MessageToken, savedModbusDevice =>
            {
                if (savedModbusDevice != null)
                {
                    SelectedColumn = 3;
                }
                else
                {
                    SelectedColumn = 2;
                }
            });

            // A GoBackToken message sent from elsewhere runs the same step back as the back
            // button.
            MessengerInstance.Register<object>(this, ViewModelLocator.GoBackToken, obj =>
            {
                GoBackCommand?.Execute(null);
            });
        }

        public Visibility LargeCustomerVisibility
        {
            get { return _largeCustomerVisibility; }
            set { Set(() => LargeCustomerVisibility, ref _largeCustomerVisibility, value); }
        }

        public Visibility SmallCustomerVisibility
        {
            get { return _smallCustomerVisibility; }
            set { Set(() => SmallCustomerVisibility, ref _smallCustomerVisibility, value); }
        }

        public Visibility LargeSiteVisibility
        {
            get { return _largeSiteVisibility; }
            set { Set(() => LargeSiteVisibility, ref _largeSiteVisibility, value); }
        }

        public Visibility SmallSiteVisibility
        {
            get { return _smallSiteVisibility; }
            set { Set(() => SmallSiteVisibility, ref _smallSiteVisibility, value); }
        }

        public int SelectedColumn
        {
            get { return _selectedColumn; }
            set
            {
                if (Set(() => SelectedColumn, ref _selectedColumn, value))
                {
                    CheckCustomerVisibility();
                    CheckSiteVisibility();

                    // Runs at once on the UI thread and is queued to the dispatcher otherwise;
                    // both commands' CanExecute depend on the column.
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ShowNotAssignedProtocolsCommand?.RaiseCanExecuteChanged();
                        ShowNotAssignedSitesCommand?.RaiseCanExecuteChanged();
                    });
                }
            }
        }

        /// <summary>
        /// Customer panels are large in column 1, small in column 2, and hidden in columns 0 and 3
        /// or when no customer is selected. Example: with a customer and site chosen and column 2,
        /// Small is Visible and Large is Collapsed.
        /// </summary>
        private void CheckCustomerVisibility()
        {
            if (SelectedCustomer == null)
            {
                LargeCustomerVisibility = Visibility.Collapsed;
                SmallCustomerVisibility = Visibility.Collapsed;
                return;
            }

            if (SelectedColumn == 1)
            {
                LargeCustomerVisibility = Visibility.Visible;
                SmallCustomerVisibility = Visibility.Collapsed;
            }
            else if (SelectedColumn == 2)
            {
                LargeCustomerVisibility = Visibility.Collapsed;
                SmallCustomerVisibility = Visibility.Visible;
            }
            else
            {
                LargeCustomerVisibility = Visibility.Collapsed;
                SmallCustomerVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Site panels follow the same pattern one column later: large in column 2, small in column
        /// 3, and hidden in columns 0 and 1 or when no site is selected.
        /// </summary>
        private void CheckSiteVisibility()
        {
            if (SelectedSite == null)
            {
                LargeSiteVisibility = Visibility.Collapsed;
                SmallSiteVisibility = Visibility.Collapsed;
                return;
            }

            if (SelectedColumn == 2)
            {
                LargeSiteVisibility = Visibility.Visible;
                SmallSiteVisibility = Visibility.Collapsed;
            }
            else if (SelectedColumn == 3)
            {
                LargeSiteVisibility = Visibility.Collapsed;
                SmallSiteVisibility = Visibility.Visible;
            }
            else
            {
                LargeSiteVisibility = Visibility.Collapsed;
                SmallSiteVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The base call runs first. It clears SelectedSite, which runs OnSelectedSiteChanged below
        /// before customer visibility is computed. Choosing a customer then moves to column 1;
        /// clearing the customer leaves the column unchanged.
        /// </summary>
        protected override void OnSelectedCustomerChanged()
        {
            base.OnSelectedCustomerChanged();
            CheckCustomerVisibility();
            ShowNotAssignedSitesCommand.RaiseCanExecuteChanged();

            if (SelectedCustomer != null)
            {
                SelectedColumn = 1;
            }
        }

        /// <summary>
        /// A selected site moves to column 2. Clearing the site leaves the column alone, so
        /// whichever code cleared it sets the column.
        /// </summary>
        protected override void OnSelectedSiteChanged()
        {
            base.OnSelectedSiteChanged();
            CheckSiteVisibility();
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => ShowNotAssignedProtocolsCommand.RaiseCanExecuteChanged());
            if (SelectedSite != null)
                SelectedColumn = 2;
        }

        /// <summary>
        /// Steps one column left and clears the selection of the column being left. From 3, the
        /// column becomes 2 and a null measurement is broadcast; the handler above sets 2 again.
        /// From 2, a null site clears SelectedSite, and ShowSitesCommand keeps column 1. From 1, a
        /// null customer clears SelectedCustomer and, through it, the site. At 0 nothing happens.
        /// </summary>
        public ICommand GoBackCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (SelectedColumn <= 0) return;

                    SelectedColumn--;
                    switch (SelectedColumn)
                    {
                        case 0:
                            MessengerInstance.Send<CustomerModel>(null, MessageToken);
                            SelectedColumn = 0;
                            break;
                        case 1:
                            MessengerInstance.Send<SiteModel>(null, MessageToken);
                            ShowSitesCommand.Execute(null);
                            break;
                        case 2:
                            MessengerInstance.Send<MeasurementDateContainer>(null, MessageToken);
                            break;
                    }
                });
            }
        }


        /// <summary>
        /// Clears the customer for every listener on MessageToken and returns to column 0.
        /// </summary>
        public ICommand ShowAllCustomersCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MessengerInstance.Send<CustomerModel>(null, MessageToken);
                    SelectedColumn = 0;
                });
            }
        }

        /// <summary>
        /// Only broadcasts the DeleteAllCustomers token; the deletion happens in whichever receiver
        /// is registered for it.
        /// </summary>
        public ICommand DeleteAllCustomersCommand
        {
            get { return new RelayCommand(() => MessengerInstance.Send<object>(new object(), ViewModelLocator.DeleteAllCustomers)); }
        }


        /// <summary>
        /// Only moves the column; no selection is cleared.
        /// </summary>
        public ICommand ShowSitesCommand
        {
            get { return new RelayCommand(() => { SelectedColumn = 1; }); }
        }

        /// <summary>
        /// Clears the customer, then sends ReloadSites with MessageToken itself as the payload
        /// rather than a new object, then shows the sites column.
        /// </summary>
        public ICommand ShowAllSitesCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MessengerInstance.Send<CustomerModel>(null, MessageToken);
                    MessengerInstance.Send<object>(MessageToken, ViewModelLocator.ReloadSites);
                    ShowSitesCommand.Execute(null);
                });
            }
        }

        public ICommand DeleteSelectedSiteCommand
        {
            get
            {
                return new RelayCommand<SiteModel>(site =>
                {
                    // The view binds no parameter: then the selected site is the one asked about.
                    site = site ?? SelectedSite;
                    if (site == null) return;
                    string caption = Resources.Delete;
                    string message = Resources.SiteNo + ": " + site.SiteNo + "\n\n" + Resources.ReallyDelete;
                    var messageResult = System.Windows.MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (messageResult == MessageBoxResult.No) return;
                    // The delete acts on the command parameter's site, as shown in the prompt.
                    // The null broadcast then clears the selection on every view
                    // sharing the token.
                    site.DeleteFromRepo();
                    MessengerInstance.Send<SiteModel>(null, MessageToken);
                });
            }
        }

        public ICommand DeleteAllSitesCommand
        {
            get { return new RelayCommand(() => MessengerInstance.Send<object>(new object(), ViewModelLocator.DeleteAllSites)); }
        }
        /// <summary>
        /// Clearing the customer also clears the site through OnSelectedCustomerChanged before the
        /// protocols column is shown.
        /// </summary>
        public ICommand ShowAllProtocolsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MessengerInstance.Send<CustomerModel>(null, MessageToken);
                    ShowProtocolsCommand.Execute(null);
                });
            }
        }


        /// <summary>
        /// Clears the site, requests a load through LoadMeasurements and moves to column 2. With no
        /// site selected, that enables ShowNotAssignedProtocolsCommand.
        /// </summary>
        public ICommand ShowProtocolsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MessengerInstance.Send<SiteModel>(null, MessageToken);
                    MessengerInstance.Send<object>(new object(), ViewModelLocator.LoadMeasurements);
                    SelectedColumn = 2;
                });
            }
        }

        /// <summary>
        /// Enabled only in column 2 with no site selected; the SelectedColumn setter and
        /// OnSelectedSiteChanged raise its CanExecuteChanged.
        /// </summary>
        public RelayCommand ShowNotAssignedProtocolsCommand
        {
            get
            {
                return _showNotAssignedProtocolsCommand ?? (_showNotAssignedProtocolsCommand = new RelayCommand(() =>
                {
                    MessengerInstance.Send<object>(new object(), ViewModelLocator.LoadNotAssignedMeasurements);
                }, () => SelectedColumn == 2 && SelectedSite == null));
            }
        }

        /// <summary>
        /// Enabled only in column 1 with no customer selected, for example after
        /// ShowAllSitesCommand; the SelectedColumn setter and OnSelectedCustomerChanged refresh it.
        /// </summary>
        public RelayCommand ShowNotAssignedSitesCommand
        {
            get
            {
                return _showNotAssignedSitesCommand ?? (_showNotAssignedSitesCommand = new RelayCommand(() =>
                {
                    MessengerInstance.Send<object>(new object(), ViewModelLocator.LoadNotAssignedSites);
                }, () => SelectedColumn == 1 && SelectedCustomer == null));
            }
        }

        /// <summary>
        /// The window commands only send a token message; the receiver of that token opens the
        /// window.
        /// </summary>
        public ICommand EditAddressCommand
        {
            get { return new RelayCommand(() => MessengerInstance.Send<object>(new object(), ViewModelLocator.ShowWindowEditAddress)); }
        }

        public ICommand ShowEmployeeCommand
        {
            get { return new RelayCommand(() => MessengerInstance.Send<object>(new object(), ViewModelLocator.ShowWindowEmployee)); }
        }

        #region CSV Import

        public ICommand CsvImportCommand
        {
            get { return new RelayCommand(() => MessengerInstance.Send<object>(new object(), ViewModelLocator.ShowWindowCSVImport)); }
        }

        #endregion
    }
}
