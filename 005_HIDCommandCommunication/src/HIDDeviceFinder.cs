/*
 * Finds attached HID devices with a fixed vendor ID and reports them through a success and an
 * error callback. Two WMI watchers fire when Win32_USBControllerdevice instances are created or
 * deleted, and each event calls Find. Find starts at most one background scan at a time on the
 * thread pool. DoFind lists the HID interface paths, reads the attributes and capabilities of each
 * device that opens, and posts either the filtered list or the exception to the UI dispatcher,
 * then posts the clearing of the refreshing flag. The constructor wires both watchers before it
 * runs the first scan.
 */
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32.SafeHandles;
using SELROVIA.Generic.Hid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;

namespace HIDCommandCommunication
{
    public class HIDDeviceFinder : IDisposable
    {
        #region Fields

        private Action<IList<HidDevice>> _onSuccess;

        private Action<Exception> _onError;

        /// <summary>
        /// Set on whichever thread calls Find, and cleared only through the UI dispatcher once a
        /// scan's result has been posted; while it is true, further Find calls are dropped, not
        /// queued.
        /// </summary>
        private bool _isRefreshing;

        private ManagementEventWatcher _deviceArrivedWatcher;

        private ManagementEventWatcher _deviceRemovedWatcher;

        #endregion

        #region Constructors

        protected bool Disposed { get; set; }

        public HIDDeviceFinder(Action<IList<HidDevice>> onSuccess, Action<Exception> onError)
        {
            _onSuccess = onSuccess;
            _onError = onError;

            AddDeviceArrivedHandler();
            AddDeviceRemovedHandler();

            Find();
        }

        private void AddDeviceArrivedHandler()
        {

            ManagementScope oManagementScope = new ManagementScope(@"root\CIMV2")
            {
                Options = { EnablePrivileges = true }
            };

            try
            {
                WqlEventQuery q;
                // WITHIN 1 makes WMI check for new instances once per second, so a plug event can
                // be noticed up to about a second late.
                q = new WqlEventQuery
                {
                    EventClassName = "__InstanceCreationEvent",
                    WithinInterval = new TimeSpan(0, 0, 1),
                    Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'"
                };

                _deviceArrivedWatcher = new ManagementEventWatcher(oManagementScope, q);
                _deviceArrivedWatcher.EventArrived += DeviceAdded;
                _deviceArrivedWatcher.Start();
            }
            catch (Exception)
            {
                // If Start fails after the watcher was created, the watcher is stopped and the
                // exception is swallowed; scans then come only from the other watcher and the
                // initial Find.
                if (_deviceArrivedWatcher != null)
                {
                    _deviceArrivedWatcher.Stop();
                }
            }
        }
        private void AddDeviceRemovedHandler()
        {
            ManagementScope oManagementScope = new ManagementScope(@"root\CIMV2")
            {
                Options = { EnablePrivileges = true }
            };

            try
            {
                WqlEventQuery q;
                q = new WqlEventQuery
                {
                    EventClassName = "__InstanceDeletionEvent",
                    WithinInterval = new TimeSpan(0, 0, 1),
                    Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'"
                };
                _deviceRemovedWatcher = new ManagementEventWatcher(oManagementScope, q);
                _deviceRemovedWatcher.EventArrived += DeviceRemoved;
                _deviceRemovedWatcher.Start();
            }
            catch (Exception)
            {
                if (_deviceRemovedWatcher != null)
                {
                    _deviceRemovedWatcher.Stop();
                }
            }
        }

        #endregion

        #region DAcquisition

        private void Find()
        {
            // A plug event that arrives during a running scan is ignored, whether or not that scan
            // still picks up the device.
            if (_isRefreshing)
            {
                return;
            }

            _isRefreshing = true;

            // The scan runs on a thread-pool thread, so the WMI event thread and the constructor
            // return at once.
            ThreadPool.QueueUserWorkItem(ignored => DoFind());
        }

        private void DoFind()
        {
            try
            {
                // Holds 128 path-name slots and is passed by ref to FindDeviceFromGuid to be
                // filled.
                string[] MyDevicePathNameArray = new string[128];
                List<HidDevice> foundDevices = new List<HidDevice>();

                bool DevFound = false;

                //find what HID devices are connected, and their device pathnames
                if (DeviceManagement.FindDeviceFromGuid(HidDevice.GetHidGuid(), ref MyDevicePathNameArray))
                {
                    int MemberIndex = 0;
                    do
                    {
                        HidDevice currentDevice = new HidDevice();
                        // Opened with false as the second argument, only to read attributes; the
                        // handle is closed at the end of every iteration, valid or not.
                        SafeFileHandle currentDeviceHandle =
                            currentDevice.OpenHandle(MyDevicePathNameArray[MemberIndex], false);

                        if (!currentDeviceHandle.IsInvalid)
                        {
                            //create space for descriptor and attributes
                            currentDevice.DeviceAttributes.Size = System.Runtime.InteropServices.Marshal.SizeOf(currentDevice.DeviceAttributes);

                            if (currentDevice.GetAttributes(currentDeviceHandle, ref currentDevice.DeviceAttributes))
                            {
                                currentDevice.Capabilities = currentDevice.GetDeviceCapabilities(currentDeviceHandle);
                                // The path is stored so that HIDDeviceCollection can match this
                                // device to its existing model on later scans.
                                currentDevice.DevicePathName = MyDevicePathNameArray[MemberIndex];
                                foundDevices.Add(currentDevice);
                            }
                        }

                        currentDeviceHandle.Close();

                        MemberIndex++;
                    } while (DevFound == false && MemberIndex != MyDevicePathNameArray.Length);
                }

                // Only devices whose vendor ID equals 0x152A are reported; all others are opened
                // and read, then discarded.
                var devices = foundDevices
                    .Where(dev => dev.DeviceAttributes.VendorID.Equals(0x152A))
                    .ToArray();

                // Posted so that the callback's consumer replaces its collection on the UI thread;
                // the ?. drops the result once Dispose has nulled the callback.
                DispatcherHelper.CheckBeginInvokeOnUI(
                    () => _onSuccess?.Invoke(devices));
            }
            catch (Exception e)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(
                    () => _onError?.Invoke(e));
            }
            finally
            {
                // Queued after the success or error post, so the flag clears only after the result
                // has been handed over; a Find in between is still dropped.
                DispatcherHelper.CheckBeginInvokeOnUI(
                    () => _isRefreshing = false);
            }
        }

        #endregion

        #region Callbacks

        private void DeviceAdded(object sender, EventArrivedEventArgs e)
        {
            Find();
        }

        private void DeviceRemoved(object sender, EventArgs e)
        {
            Find();
        }

        #endregion

        #region IDisposable
        /// <summary>
        /// Disposing the watchers stops new scans, and nulling the callbacks makes any scan still
        /// running deliver nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    _deviceArrivedWatcher.Dispose();
                    _deviceRemovedWatcher.Dispose();

                    _deviceArrivedWatcher = null;
                    _deviceRemovedWatcher = null;

                    _onSuccess = null;
                    _onError = null;
                }
                Disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
