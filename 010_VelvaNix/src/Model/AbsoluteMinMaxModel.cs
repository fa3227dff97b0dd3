/*
 * Holds a stored lower and upper axis limit for one measurement, where NaN means the bound is
 * unset, and saves each change through the repository. GetAbsoluteMinMax loads the stored row for
 * a measurement or creates a new one, then attaches the repository and a change callback. The
 * bound setters notify bindings, run the callback, refresh the reset command and save. GetMax and
 * GetMin widen the range in place while AdjustAutomatically is on, and CenterLine moves one bound
 * so that a value sits in the middle.
 */
namespace VelvaNix.Model
{
    using DatabaseClasses;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using VelvaNix.Database;
    using SQLite;
    using System;

    /// <summary>
    /// Stores the settings for a graph of a measurement.
    /// </summary>
    public class AbsoluteMinMaxModel : ObservableObject, IDBObject
    {
        #region Fields
        private RelayCommand _resetMinMaxCommand;
        private int _measureId;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Rows loaded from the repository arrive without a Repo, so one is attached here. A new
        /// model saves itself during construction when measureId is nonzero. Each call replaces any
        /// earlier callback.
        /// </summary>
        public static AbsoluteMinMaxModel GetAbsoluteMinMax(IDataRepository repo, int measureId, Action propertyChanged)
        {
            var am = repo.GetAbsoluteMinMaxByMeasureId(measureId) ?? new AbsoluteMinMaxModel(repo, measureId);
            am.Repo = am.Repo ?? repo;
            am.PropertyChanged = propertyChanged;
            return am;
        }

        [Ignore]
        public Action PropertyChanged { get; set; }
        #endregion Constructors

        #region Fields
        private double _absoluteMin = double.NaN;

        private double _absoluteMax = double.NaN;

        #region Fields
        private bool _adjustAutomatically = false;
        #endregion
        #endregion Fields

        #region Constructors
        public AbsoluteMinMaxModel() { }

        /// <summary>
        /// Repo is assigned before MeasureId so that the MeasureId setter finds a repository and
        /// saves the new row.
        /// </summary>
        public AbsoluteMinMaxModel(IBaseRepository repo, int measureId)
        {
            this.Repo = repo;
            this.MeasureId = measureId;
        }
        #endregion Constructors

        #region Properties
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public int MeasureId
        {
            get
            {
                return this._measureId;
            }
            set
            {
                if (Set(ref this._measureId, value)) this.SaveToRepo();
            }
        }
        public double AbsoluteMin
        {
            get
            {
                return this._absoluteMin;
            }
            set
            {
                // Set returns true only when the value changed, so assigning the current value
                // neither calls back nor saves.
                if (Set(ref this._absoluteMin, value))
                {
                    this.PropertyChanged?.Invoke();
                    this.ResetMinMaxCommand?.RaiseCanExecuteChanged();
                    this.SaveToRepo();
                }
            }
        }

        public double AbsoluteMax
        {
            get { return this._absoluteMax; }
            set
            {
                if (Set(ref this._absoluteMax, value))
                {
                    this.PropertyChanged?.Invoke();
                    this.ResetMinMaxCommand?.RaiseCanExecuteChanged();
                    this.SaveToRepo();
                }
            }
        }

        /// <summary>
        /// Automatically adjusted absolute max and min value?
        /// </summary>
        public bool AdjustAutomatically
        {
            get { return this._adjustAutomatically; }
            set
            {
                if (Set(ref this._adjustAutomatically, value)) this.SaveToRepo();
            }
        }

        [Ignore]
        public double Delta => AbsoluteMax - AbsoluteMin;

        [Ignore]
        public bool IsSavedInDB => ID != 0;

        /// <summary>
        /// Repository to save changes to database.
        /// </summary>
        [Ignore]
        private IBaseRepository Repo { get; set; }
        #endregion Properties

        #region Functions
        /// <summary>
        /// Are absolute min and max set?
        /// </summary>
        /// <returns></returns>
        public bool IsAbsoluteLimit() => (!double.IsNaN(this.AbsoluteMin) || !double.IsNaN(this.AbsoluteMax)) && this.AbsoluteMin < this.AbsoluteMax;

        /// <summary>
        /// Save to database.
        /// </summary>
        /// <returns></returns>
        private bool SaveToRepo() => Repo?.SaveObject(this) > 0;

        /// <summary>
        /// Update min and max and saves settings.
        /// </summary>
        private void UpdateAbsoluteMinMax()
        {
            // GetMax and GetMin wrote the fields directly, so bindings are told here and the row
            // is saved once. The PropertyChanged callback and the reset command are not refreshed
            // on this path.
            base.RaisePropertyChanged(nameof(AbsoluteMax));
            base.RaisePropertyChanged(nameof(AbsoluteMin));
            SaveToRepo();
        }

        /// <summary>
        /// Get the max. of adjustes min/max. Adjusts min/max if parameter is greater than max.
        /// </summary>
        /// <param name="maximum"></param>
        /// <returns></returns>
        internal double GetMax(double maximum)
        {
            // A NaN AbsoluteMax fails the comparison, so an unset bound never widens. Example: min
            // 0, max 100 and maximum 112.4 lower min by Round(12.4) = 12 to -12 and set max to
            // Ceiling(112.4) = 113.
            if (AdjustAutomatically && AbsoluteMax < maximum)
            {
                // Fields are written instead of properties, so the two bounds change without two
                // separate saves.
                lock (this)
                {
                    _absoluteMin -= Math.Round(maximum - AbsoluteMax);
                    _absoluteMax = Math.Ceiling(maximum);
                }

                UpdateAbsoluteMinMax();
            }

            return AbsoluteMax;
        }

        /// <summary>
        /// Get the min of adjustes min/max. Adjusts min/max if parameter is less than min.
        /// </summary>
        /// <param name="minimum"></param>
        /// <returns></returns>
        internal double GetMin(double minimum)
        {
            // Mirror of GetMax. Example: min 0, max 100 and minimum -7.6 raise max by Round(7.6) =
            // 8 to 108 and set min to Floor(-7.6) = -8.
            if (AdjustAutomatically && AbsoluteMin > minimum)
            {
                lock (this)
                {
                    _absoluteMax += Math.Round(AbsoluteMin - minimum);
                    _absoluteMin = Math.Floor(minimum);
                }

                UpdateAbsoluteMinMax();
            }

            return AbsoluteMin;
        }

        /// <summary>
        /// Adjust absolute min and max so that parameter value is the average of min and max.
        /// </summary>
        /// <param name="value"></param>
        internal void CenterLine(double value)
        {
            // A side the value lies beyond, or a NaN bound, gets double.MinValue, so the other
            // side's distance wins below. If both sides get it, nothing changes.
            var maxdif = AbsoluteMax > value ? AbsoluteMax - value : double.MinValue;
            var mindif = AbsoluteMin < value ? value - AbsoluteMin : double.MinValue;
            if (maxdif != mindif)
            {
                // The nearer bound is moved out to mirror the farther one. Example: min 0, max 100
                // and value 40 give maxdif 60 and mindif 40, so AbsoluteMin becomes Round(40 - 60)
                // = -20 and 40 is centred in -20..100.
                if (maxdif > mindif)
                    AbsoluteMin = Math.Round(value - maxdif);
                else
                    AbsoluteMax = Math.Round(value + mindif);
            }
        }
        #endregion Functions

        #region RelayCommands
        /// <summary>
        /// The command is built once and cached. Execute assigns NaN to AbsoluteMax and then to
        /// AbsoluteMin, each through its setter, so each change is saved. CanExecute is true while
        /// either bound is set, and the bound setters refresh it.
        /// </summary>
        public RelayCommand ResetMinMaxCommand =>
            _resetMinMaxCommand ?? (_resetMinMaxCommand = new RelayCommand(() => AbsoluteMin = AbsoluteMax = double.NaN, () => !double.IsNaN(this.AbsoluteMin) || !double.IsNaN(this.AbsoluteMax)));
        #endregion RelayCommands
    }
}
