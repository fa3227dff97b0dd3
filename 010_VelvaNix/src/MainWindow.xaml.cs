/*
 * Sets the window title from the license state, then wires a closing guard and a set of Messenger
 * handlers that open modal dialogs owned by this window when other parts of the program send
 * messages. Closing is refused while any device in the "deviceList" view model is started. If
 * backup on close is enabled, a PrepareShutdownMessage is sent and a BackupCompletedMessage reply
 * decides whether the close goes on. ViewModelLocator.PrepareCleanup runs only once the close is
 * allowed. Handlers are selected by message type, and for bool, string and object payloads also by
 * a ViewModelLocator token, so one payload type can lead to different windows.
 */
using CommandCommunication.Interface;
using CommandCommunication.Types;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.License.Manager;
using SELROVIA.License.Manager.View;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.View;
using VelvaNix.View.SubView;
using VelvaNix.ViewModel;
using VelvaNix.ViewModel.SubViewModel;

namespace VelvaNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Kept so that a second confirm request does not open another dialog while this one is
        /// still visible.
        /// </summary>
        private ConfirmMeasurementWindow _confirmWindow;

        public MainWindow()
        {
            Title = ValidateLicense();

            InitializeComponent();

            // Steps run in a fixed order: device check, then the optional backup, then cleanup;
            // each earlier step can stop the close before cleanup.
            Closing += (s, e) =>
            {
                var deviceListViewModel = SimpleIoc.Default.GetInstance<DeviceListViewModel>("deviceList");
                // One started device is enough to block closing; the user is warned and the close
                // is cancelled, so logging has to be stopped first.
                if (deviceListViewModel.ContainerCollection.Any(device => device.Device.DeviceState == DeviceState.Started))
                {
                    MessageBox.Show(Properties.Resources.StopLoggingFirst, Properties.Resources.Logging,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    e.Cancel = true;
                    return;
                }

                if (AppSettingsModel.Instance.BackupOnClose)
                {
                    // The reply handler writes e.Cancel. The check after Send only sees the reply
                    // if it is delivered before Send returns. A null message leaves e.Cancel
                    // unchanged.
                    Messenger.Default.Register<BackupCompletedMessage>(this, msg =>
                    {
                        if (msg != null)
                        {
                            e.Cancel = !msg.Completed;
                        }
                    });

                    Messenger.Default.Send(new PrepareShutdownMessage());

                    // A reply with Completed false keeps the close cancelled and skips cleanup.
                    if (e.Cancel) { return; }
                }

                // Reached only when no device is started and backup is either off or has
                // completed; e.Cancel is reset so the window actually closes.
                ViewModelLocator.PrepareCleanup();
                e.Cancel = false;
            };

            // Bool messages with the ToggleBusy token drive the busy indicator directly.
            Messenger.Default.Register<bool>(this, ViewModelLocator.ToggleBusy, isBusy => _busyIndicator.IsBusy = isBusy);

            // A null string opens the registration window and any other string opens
            // LicenseWindow; the text itself is not used.
            Messenger.Default.Register<string>(this, ViewModelLocator.LicenseWindowToken, msg =>
            {
                if (msg == null)
                {
                    var window = new LicenceRegistrationWindow
                    {
                        Owner = this
                    };
                    window.ShowDialog();
                }
                else
                {
                    var window = new LicenseWindow
                    {
                        Owner = this
                    };
                    window.ShowDialog();
                }
            });

            // ShowDialog runs a nested message loop, so further requests can arrive while the
            // dialog is open; the visibility check drops them. The container payload is not used
            // here.
            Messenger.Default.Register<IMeasurementContainer>(this, ViewModelLocator.ConfirmMeasurementToken, container =>
            {
                if (_confirmWindow != null && _confirmWindow.IsVisible)
                {
                    return;
                }

                _confirmWindow = new ConfirmMeasurementWindow { Owner = this };

                _confirmWindow.ShowDialog();
            });

            Messenger.Default.Register<SelectSiteMessage>(this, msg =>
            {
                var window = new SelectSiteWindow { Owner = this };

                window.ShowDialog();
            });

            Messenger.Default.Register<SelectEmployeeMessage>(this, msg =>
            {
                var window = new SelectEmployeeWindow { Owner = this };

                window.ShowDialog();
            });
            // For these object-token registrations the payload is ignored and the token alone
            // picks the window.
            Messenger.Default.Register<object>(this, ViewModelLocator.ShowWindowNewModbusConnection, msg =>
            {
                var modbusSettingsWindow = new ModbusSettingsWindow { Owner = this };

                modbusSettingsWindow.ShowDialog();
            });
            Messenger.Default.Register<object>(this, ViewModelLocator.ShowWindowEditAddress, msg =>
            {
                var modbusSettingsWindow = new EditAddressWindow { Owner = this };

                modbusSettingsWindow.ShowDialog();
            });

            Messenger.Default.Register<object>(this, ViewModelLocator.ShowWindowEmployee, msg =>
            {
                var employeeWindow = new EmployeeWindow { Owner = this };

                employeeWindow.ShowDialog();
            });

            Messenger.Default.Register<object>(this, ViewModelLocator.ShowWindowCSVImport, message =>
            {
                var csvResetWindow = new CSVImportWindow { Owner = this };
                csvResetWindow.ShowDialog();
            });

            Messenger.Default.Register<object>(this, ViewModelLocator.ShowCustomerSelection, message =>
            {
                var customerSelectionWindow = new SelectCustomerWindow { Owner = this };
                customerSelectionWindow.ShowDialog();
            });

            Messenger.Default.Register<PDFExportMessage>(this, message =>
            {
                var pdfExportWindow = new PDFExportWindow { Owner = this };
                pdfExportWindow.ShowDialog();
            });

            Messenger.Default.Register<BaseCSVCreator>(this, message =>
            {
                var csvExportWindow = new CSVExportWindow { Owner = this };
                csvExportWindow.ShowDialog();
            });

            Messenger.Default.Register<StartDeleteOnDeviceMessage>(this, message =>
            {
                var deleteOnDeviceWindow = new DeleteOnDeviceWindow { Owner = this };
                deleteOnDeviceWindow.ShowDialog();
            });

            // Only the CommentForNewDadex token opens AddCommentWindow; any other token, including
            // null, opens AddModbusCommentWindow.
            Messenger.Default.Register<AddCommentMessage>(this, message =>
            {
                if (message.MessageToken == ConfirmMeasurementViewModel.CommentForNewDadex)
                {
                    var modbusCommentWindow = new AddCommentWindow { Owner = this };

                    modbusCommentWindow.ShowDialog();
                }
                else
                {
                    var modbusCommentWindow = new AddModbusCommentWindow { Owner = this };

                    modbusCommentWindow.ShowDialog();
                }
            });

            Messenger.Default.Register<SelectedImageMessage>(this, msg =>
            {
                var window = new SelectedImageWindow { Owner = this };

                window.ShowDialog();
            });

            // A string sent with BackupOnCloseToken opens the backup confirmation; the string
            // itself is ignored.
            Messenger.Default.Register<string>(this, ViewModelLocator.BackupOnCloseToken, msg =>
            {
                var backupWindow = new ConfirmBackupWindow { Owner = this };

                backupWindow.ShowDialog();
            });

            Messenger.Default.Register<object>(this, ViewModelLocator.ShowWindowNewMqttConnection, msg =>
            {
                var mqttSettingsWindow = new MqttSettingsWindow { Owner = this };

                mqttSettingsWindow.ShowDialog();
            });
        }

        private static string ValidateLicense()
        {
            // ToString(3) keeps major.minor.build and drops the revision.
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

            string title;

            switch (LicenseHelper.Validation)
            {
                case LicenseHelper.LicenseValidation.None:
                    title = "VelvaNix Light " + version;
                    break;
                case LicenseHelper.LicenseValidation.Test:
                    title = "VelvaNix Trialversion " + version;
                    break;
                case LicenseHelper.LicenseValidation.Valid:
                    title = "VelvaNix " + version;
                    break;
                default:
                    title = "VelvaNix Light {version}";
                    break;
            }

            return title;
        }
    }
}
