/*
 * Drives the marker panel for a measurement plot: adding, removing and hiding markers, tracking
 * the next marker number, and showing elapsed and current time. The marker commands work on the
 * plot model, value series and measurement container that a MarkerViewDisplayed message supplies.
 * That handler also starts a 500 ms refresh timer and sets which panel parts are visible from the
 * container's runtime type. Key-press messages reuse the same commands as the buttons, and all
 * plot work is delegated to MarkerHelper.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.Modbus.Devices;
using VelvaNix.Database;
using VelvaNix.Model;
using VelvaNix.Helper;
using DadexModels.Model;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using ClientModels.Interfaces;

namespace VelvaNix.ViewModel.Windows
{
    public class MarkerViewModel : ViewModelBase
    {
        /// <summary>
        /// Created and started by the MarkerViewDisplayed handler; the finalizer stops it.
        /// </summary>
        private DispatcherTimer _updateUiTimer = null;

        /// <summary>
        /// Both stay null until MarkerViewDisplayed arrives and are passed as they are to
        /// MarkerHelper.
        /// </summary>
        private List<ValueModelPlusPlot> _selectedValueModels;
        private OxyPlot.PlotModel _model;

        public MarkerViewModel()
        {
            Init();

            // The int payload of the key messages is ignored; each one runs the same command as
            // its button, with a null marker text.
            MessengerInstance.Register<int>(this, "PLUS_Key_pressed",
                (messageData) => AddMarkerCommand.Execute(null));
            MessengerInstance.Register<int>(this, "MINUS_Key_pressed",
                (messageData) => RemoveMarkerCommand.Execute(null));
            MessengerInstance.Register<int>(this, "HIDE_Key_pressed",
                (messageData) => HideMarkersCommand.Execute(null));
            // These counter messages move MarkerIndex by one without touching the plot, while
            // MarkerCounterReset restores all Init values.
            MessengerInstance.Register<int>(this, "MarkerCounterIncrease", (messageData) => MarkerIndex++);
            MessengerInstance.Register<int>(this, "MarkerCounterDecrease", (messageData) => MarkerIndex--);
            MessengerInstance.Register<string>(this, "MarkerCounterReset", (messageData) => Init());

            MessengerInstance.Register<MarkerMessageData>(this, "MarkerViewDisplayed", (messageData) =>
            {
                _selectedValueModels = messageData.SelectedValueModels;
                _model = messageData.Model;

                MeasurementContainer = messageData.MeasurementContainer;
                RaisePropertyChanged(nameof(MeasurementContainer));

                // Each message creates and starts a new timer on the dispatcher of the thread
                // handling the message, ticking every 500 ms.
                _updateUiTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(500), DispatcherPriority.Normal,
                    UpdateUi, Dispatcher.CurrentDispatcher);
                _updateUiTimer.Start();
                txtDataFile = "*";

                // The first case matching the container's runtime type wins; a null container
                // falls to default.
                switch (MeasurementContainer)
                {
                    case BaseLiveModbusDevice _: // duotec
                        IsHeaderVisible = true;
                        // Without the advanced view, all four fixed-marker buttons FMIN, FMAX,
                        // EMIN and EMAX are enabled.
                        if (messageData.IsAdvancedMarkerViewVisbile)
                        {
                            IsAdvancedMarkerViewVisible = true;
                        }
                        else
                        {
                            IsAdvancedMarkerViewVisible = false;
                            IsFMINenabled = true;
                            IsFMAXenabled = true;
                            IsEMINenabled = true;
                            IsEMAXenabled = true;
                        }

                        break;

                    case VelvaNix.Model.LiveMeasurementContainer con:
                        // dadex
                        if (con.MeasureStatus == Status.Starting)
                        {
                            IsHeaderVisible = true;
                            if (messageData.IsAdvancedMarkerViewVisbile)
                            {
                                IsAdvancedMarkerViewVisible = true;
                            }
                            else
                            {
                                IsAdvancedMarkerViewVisible = false;
                                IsFMINenabled = true;
                                IsFMAXenabled = true;
                                IsEMINenabled = true;
                                IsEMAXenabled = true;
                            }
                        }
                        break;

                    case SELROVIA.Modbus.Devices.SavedModbusDevice _: // duotec
                        IsHeaderVisible = false;
                        IsAdvancedMarkerViewVisible = false;
                        break;

                    case SavedMeasurementContainer _: // dadex
                        IsHeaderVisible = false;
                        IsAdvancedMarkerViewVisible = false;
                        break;

                    case MeasurementDateContainer _: // open container
                        IsHeaderVisible = false;
                        IsAdvancedMarkerViewVisible = false;
                        break;

                    default:
                        // An unknown or null container is reported, and MeasurementStopped is sent
                        // on the default messenger.
                        MessageBox.Show("unknown or null container type in MarkerViewModel");
                        Messenger.Default.Send<string>("dummydata", "MeasurementStopped");
                        break;
                }
            });

        }

        private void Init()
        {
            MarkerIndex = 1;
            txtDataFile = ":-;";
            Comment = "";
            // The stop button follows MarkerHelper.IsDuotecMode as read when Init runs, that is at
            // construction and on each MarkerCounterReset.
            IsStopButtonVisible = MarkerHelper.IsDuotecMode;
        }

        ~MarkerViewModel()
        {
            // The timer is stopped only when the garbage collector finalizes this instance.
            if (_updateUiTimer != null)
            {
                _updateUiTimer.Stop();
                _updateUiTimer = null;
            }
        }

        public IMeasurementDateContainer MeasurementContainer { get; private set; }

        #region TimerTicks

        private bool _isHeaderVisible;

        public bool IsHeaderVisible
        {
            get => _isHeaderVisible;

            set => Set(ref _isHeaderVisible, value);
        }

        private bool _isStopButtonVisible;

        public bool IsStopButtonVisible
        {
            get => _isStopButtonVisible;

            set => Set(ref _isStopButtonVisible, value);
        }

        private bool _isAdvancedMarkerViewVisible;

        public bool IsAdvancedMarkerViewVisible
        {
            get => _isAdvancedMarkerViewVisible;

            set => Set(ref _isAdvancedMarkerViewVisible, value);
        }

        /// <summary>
        /// Both are computed on every read; the timer's property-changed notifications make
        /// bindings read them twice a second.
        /// </summary>
        public TimeSpan Duration => GetDuration();

        public DateTime CurrentTime => GetCurrentTime();

        private string _comment;

        public string Comment
        {
            get => _comment;

            set => Set(ref _comment, value);
        }

        private int _markerIndex;

        public int MarkerIndex
        {
            get => _markerIndex;

            set => Set(ref _markerIndex, value);
        }

        private string _txtDataFile;

        public string txtDataFile
        {
            get => _txtDataFile;

            set => Set(ref _txtDataFile, value);
        }

        private bool _isFMINenabled;
        private bool _isFMAXenabled;
        private bool _isEMINenabled;
        private bool _isEMAXenabled;
        private RelayCommand _windowCloseCommand;

        public bool IsFMINenabled
        {
            get => _isFMINenabled;

            set => Set(ref _isFMINenabled, value);
        }

        public bool IsFMAXenabled
        {
            get => _isFMAXenabled;

            set => Set(ref _isFMAXenabled, value);
        }

        public bool IsEMINenabled
        {
            get => _isEMINenabled;

            set => Set(ref _isEMINenabled, value);
        }

        public bool IsEMAXenabled
        {
            get => _isEMAXenabled;

            set => Set(ref _isEMAXenabled, value);
        }

        private void UpdateUi(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(Duration));
            RaisePropertyChanged(nameof(CurrentTime));

        }

        private DateTime GetCurrentTime()
        {
            switch (MeasurementContainer)
            {
                case DadexModels.Model.MeasurementContainer container:
                    // For a DadexModels container with values, the current time is GetLastDate of
                    // the first series; with no values, a null collection or any other container,
                    // it is DateTime.Now.
                    return container.MeasureValues.Collection?.Count > 0 ? container.MeasureValues.Collection[0].GetLastDate : DateTime.Now;

                default:
                    return DateTime.Now;
            }
        }

        private TimeSpan GetDuration()
        {
            switch (MeasurementContainer)
            {
                case DadexModels.Model.MeasurementContainer container:
                    // Elapsed time is the first series' last date minus the measurement start;
                    // without values the start is subtracted from itself, giving zero. A start of
                    // 10:00:00 and a last date of 10:02:30 give 00:02:30.
                    DateTime firstVal = container.MeasurementDate.Date.Value;
                    return (container.MeasureValues.Collection?.Count > 0 ? container.MeasureValues.Collection[0].GetLastDate : firstVal)
                        .Subtract(firstVal);

                case BaseLiveModbusDevice device:
                    DateTime startDate = device.MeasurementDate.Date.Value;
                    // Modbus devices use the same rule with AllValues; any other container type
                    // shows TimeSpan.Zero.
                    return (device.AllValues?.Count > 0 ? device.AllValues[0].GetLastDate : startDate).Subtract(startDate);

                default:
                    return TimeSpan.Zero;
            }
        }

        #endregion

        #region Commands

        private void SetFxxx(string fxxx)
        {
            Comment = fxxx;
        }

        public RelayCommand<string> AddMarkerCommand => new RelayCommand<string>(
            (sender) => {
                // A non-null command parameter becomes the comment; key-press messages pass null
                // and keep whatever comment was typed.
                if (sender != null) SetFxxx(sender);

                // The four fixed comments force marker numbers 1 to 4; any other comment uses the
                // current MarkerIndex.
                switch (Comment)
                {
                    case "FMIN":
                        MarkerIndex = 1;
                        break;

                    case "FMAX":
                        MarkerIndex = 2;
                        break;

                    case "EMIN":
                        MarkerIndex = 3;
                        break;

                    case "EMAX":
                        MarkerIndex = 4;
                        break;
                }
                // Only a successful add advances the number and clears the comment; for FMAX,
                // marker 2 is added and MarkerIndex then becomes 3.
                if (MarkerHelper.AddMarker2liveMeasurement(_selectedValueModels, _model, MeasurementContainer, MarkerIndex, Comment) )
                {
                    MarkerIndex++;
                    Comment = "";
                }
            
            }
            );

        public RelayCommand RemoveMarkerCommand => new RelayCommand(() => {
            // The number steps back only when the helper reports that a marker was removed.
            if(MarkerHelper.RemoveLastMarkerFromLiveMeasurement(_selectedValueModels, _model, MeasurementContainer))
                MarkerIndex--;
        });

        public RelayCommand HideMarkersCommand =>
            new RelayCommand(() => MarkerHelper.HideMarkers(_model));

        public RelayCommand CreateDataFileCommand => new RelayCommand(() => { MarkerHelper.CreateDataFileFromContainer(MeasurementContainer); });

        public RelayCommand WindowCloseCommand =>
            _windowCloseCommand ?? (_windowCloseCommand = new RelayCommand(() =>
            {
                if (MarkerHelper.IsDuotecMode) // don't close normal measurements
                    CloseWindow();
            },
            false));

        private async void CloseWindow()
        {
            // ConfigureAwait(true) resumes on the captured context, so after the one-second delay
            // Shutdown runs on the thread that started the close, which is the UI thread when
            // invoked from a binding.
            await ClosingTasks().ConfigureAwait(true);
           Application.Current.Shutdown();
        }

        private async Task ClosingTasks()
        {
            await Task.Delay(1000);
        }
        #endregion
    }
}
