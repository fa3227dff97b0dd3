/*
 * Base for per-program view selections. Each subclass supplies default value IDs for a table and a
 * graph, and the constructor wraps them in two SelectedValues collections stored under keys built
 * from the concrete class name. Virtual flags tell the UI what to show or allow, with permissive
 * defaults that subclasses turn off. UpdatePurgeLimitReached reads the container's latest values
 * and raises change for a latched purge-limit flag, which StopDeviceMeasuring clears.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommandCommunication.Interface;
using GalaSoft.MvvmLight;

namespace CommandCommunication.SelectedControl
{
    public abstract class BaseSelectedControl : ObservableObject
    {
        /// <summary>
        /// Latched flag: once the IsPurgeLimitReached getter sets it, it stays true until
        /// StopDeviceMeasuring clears it.
        /// </summary>
        private bool _isPurgeLimitReached;
        protected IMeasurementContainer Container { get; set;}
        public string ControlsID { get; private set; }
        public SelectedValues TableValues { get; set; }
        public SelectedValues GraphValues { get; set; }

        private bool _isTextVisible;

        private bool _isControlVisible;
        /// <summary>
        /// Maximum of the last value with ID 24 in the container, set by UpdatePurgeLimitReached; 0
        /// when there is none.
        /// </summary>
        private double _co;

        /// <summary>
        /// Called from the base constructor before subclass constructors run, so overrides must not
        /// depend on subclass fields.
        /// </summary>
        protected abstract List<int> GetDefaultTableIDs();

        protected abstract List<int> GetDefaultGraphIDs();

        protected BaseSelectedControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
        {
            Container = container;
            ControlsID = controlsID;

            // Keys come from the runtime type name, e.g. "MeasCOControlTable" and
            // "MeasCOControlGraph", so each subclass keeps its own stored selection and renaming a
            // class changes its keys.
            TableValues = new SelectedValues(GetTableIDsKey(), GetDefaultTableIDs(), container, false, repo, selectedValueUpdateToken);
            GraphValues = new SelectedValues(GetGraphIDsKey(), GetDefaultGraphIDs(), container, true, repo, selectedValueUpdateToken);
        } 


        public virtual bool IsChangeAllowed { get { return true; } }

        public virtual bool IsStopAllowed { get { return true; } }

        public virtual bool IsStartVisible { get { return true; } }

        public virtual bool IsSaveAllowed { get { return true; } }

        public virtual ItemVisibility IsItemVisible { get { return ItemVisibility.Table; } }

        public virtual bool IsOnlyOneSecondIntervalAllowed { get { return false; } }


        /// <summary>
        /// The setter does nothing here; only overrides that store the value make it settable.
        /// </summary>
        public virtual bool AppendMeasurement { get { return false; } protected set { } }

        public virtual bool IsFuelVisible { get { return true; } }

        public virtual bool IsO2RefVisible { get { return true; } }

        public virtual bool IsMediumAvailable { get { return false; } }

        public virtual TrType IsTrType { get { return TrType.None; } }

        public virtual bool IsPurgeLimitReached
        {
            get
            {
                // A limit of zero or less disables the check.
                if (PurgeLimit <= 0)
                    return false;
                // The getter updates the latch: with PurgeLimit 100, a reading of 120 sets it and
                // a later reading of 50 keeps it true.
                _isPurgeLimitReached = _co > PurgeLimit || _isPurgeLimitReached;
                return _isPurgeLimitReached;
            }
        }

        public virtual int PurgeLimit { get; set; }

        public virtual bool IsPurgeLimitAllowed { get { return true; } }

        /// <summary>
        /// Initialisierung der angezeigte Items der beiden Collections
        /// </summary>
        public void LoadSelectedIDs()
        {
            // MeasRingControl loads only its graph selection here, not its table selection.
            if(!(this is MeasRingControl))
                TableValues.LoadSelectedIDs();
            GraphValues.LoadSelectedIDs();
        }

        public Task MakeCollections()
        {
            // Both collections are built concurrently; the task completes when both have finished.
            return Task.WhenAll(TableValues.MakeCollection(), GraphValues.MakeCollection());
        }

        /// <summary>
        /// Returns the key used for identification in database
        /// </summary>
        /// <returns></returns>
        private string GetTableIDsKey()
        {
            return GetType().Name + "Table";
        }

        /// <summary>
        /// Returns the key used for identification in database
        /// </summary>
        /// <returns></returns>
        private string GetGraphIDsKey()
        {
            return GetType().Name + "Graph";
        }

        public bool IsTextVisible
        {
            get { return _isTextVisible; }
            set { Set(ref _isTextVisible, value); }
        }

        public bool IsControlVisible
        {
            get { return _isControlVisible; }
            set { Set(ref _isControlVisible, value); }
        }

        /// <summary>
        /// Send command to device and start displaying measure values of device et.al.
        /// </summary>
        /// <param name="measureProgramId"></param>
        public virtual void StartDeviceMeasuring(int measureProgramId)
        {}

        /// <summary>
        /// Send command to device and stops displaying measure values of device et.al.
        /// </summary>
        public virtual void StopDeviceMeasuring()
        {
            // Clears the latch so the next measurement starts unflagged.
            _isPurgeLimitReached = false;
        }

        public virtual void UpdatePurgeLimitReached()
        {
            // Takes the last entry with ValueID 24, skipping null entries; if AllValues is null or
            // has no such entry, _co becomes 0.
            var co = Container.AllValues?.LastOrDefault(n => n?.ValueID == 24);
            _co = co?.MaxValue ?? 0;
            // Bindings re-read the getter, which is where the latch is actually updated.
            RaisePropertyChanged(() => IsPurgeLimitReached);
        }
    }
}
