/*
 * Extends ControlsControl with a measurement date and a measurement so that a control can be shown
 * in different states, each subclass naming its state through Header. Subclasses fill the
 * inherited fields through Copy and set Date and Measurement themselves. Equality uses only
 * ValueID and Date, so controls of different subclasses with the same pair compare equal.
 */
namespace VelvaNix.Model
{
    using System;

    using DadexModels.Model;
    using DadexModels.Model.Commands;

    public abstract class CymemexBaseControl : ControlsControl, IEquatable<CymemexBaseControl>
    {
        private DateTime? _date = null;

        public abstract string Header { get; }

        #region Properties
        /// <summary>
        /// Date part of a measurement.
        /// </summary>
        public DateTime? Date { get => _date; protected set => _date = value; }
        /// <summary>
        /// Measurement of a control.
        /// </summary>
        public MeasurementDateContainer Measurement { get; protected set; }

        #endregion

        #region Functions
        /// <summary>
        /// Copy from ControlsControl to CymemexBaseControl.
        /// </summary>
        /// <param name="controlsControl"></param>
        protected void Copy(ControlsControl controlsControl)
        {
            // Only these inherited fields are copied. Date and Measurement are left to the caller.
            Id = controlsControl.Id;
            IsAvailable = controlsControl.IsAvailable;
            ReferenceValue = controlsControl.ReferenceValue;
            Name = controlsControl.Name;
            Number = controlsControl.Number;
            NumberSpecified = controlsControl.NumberSpecified;
            O2Ref = controlsControl.O2Ref;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CymemexBaseControl);
        }

        public bool Equals(CymemexBaseControl other)
        {
            // Null or any object that is not a CymemexBaseControl gives false. Two null Dates
            // count as equal.
            return other != null
                && ValueID == other.ValueID &&
                Date == other.Date;
        }

        public override int GetHashCode()
        {
            // Hashes the same two members that Equals compares, so equal controls get equal
            // hashes.
            int hashCode = -1760477448;
            hashCode = hashCode * -1521134295 + ValueID.GetHashCode();
            hashCode = hashCode * -1521134295 + Date.GetHashCode();
            return hashCode;
        }
        #endregion
    }
}
