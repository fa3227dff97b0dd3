/*
 * Runs a two-phase measurement, program 2 for the ring and program 3 for the draft. It tracks each
 * phase's status and derives text and control visibility from whichever status changed last.
 * Starting one phase while the other runs marks the running one measured and sets
 * AppendMeasurement so the record continues; stopping ends any running phase and clears that flag.
 * It shows the ring view, allows only one-second intervals and, through the base class, loads only
 * its graph selection.
 */
using System.Collections.Generic;
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class MeasRingControl : BaseSelectedControl
    {
        private bool _appendMeasurement;
        private ERingMeasureStatus _statusRing;
        private ERingMeasureStatus _statusZug;
        /// <summary>
        /// Program IDs checked by StartDeviceMeasuring; any other ID changes nothing.
        /// </summary>
        private const int _ringID = 2;
        private const int _zugID = 3;

        public MeasRingControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
            // If a status already equals eNotMeasured, Set returns false and the visibility update
            // is skipped, so both flags are set explicitly below.
            StatusRing = ERingMeasureStatus.eNotMeasured;
            StatusZug = ERingMeasureStatus.eNotMeasured;
            IsTextVisible = false;
            IsControlVisible = false;
        }

        protected override List<int> GetDefaultTableIDs()
        {
            return new List<int> { 20, 24, 54, 58 };
        }

        protected override List<int> GetDefaultGraphIDs()
        {
            return new List<int> { 20, 24 };
        }

        public override ItemVisibility IsItemVisible { get { return ItemVisibility.Ring; } }

        public override bool IsChangeAllowed { get { return false; } }

        public override bool IsPurgeLimitAllowed { get { return false; } }

        public override bool IsFuelVisible { get { return false; } }

        public override bool IsOnlyOneSecondIntervalAllowed { get { return true; } }

        /// <summary>
        /// Unlike the base class, this stores the value and raises a change notification.
        /// </summary>
        public override bool AppendMeasurement { get { return _appendMeasurement; } protected set { Set(ref _appendMeasurement, value); } }

        public ERingMeasureStatus StatusRing
        {
            get => _statusRing;
            set
            {
                // Only a real change updates visibility: Measuring to Measured keeps the text
                // visible and hides the control, and setting the same status again leaves both
                // flags alone.
                if (!Set(ref _statusRing, value)) return;
                IsTextVisible = _statusRing != ERingMeasureStatus.eNotMeasured;
                IsControlVisible = _statusRing == ERingMeasureStatus.eMeasuring;
            }
        }

        public ERingMeasureStatus StatusZug
        {
            get => _statusZug;
            set
            {
                // Same rule for the draft. Both setters write the shared flags, so the status that
                // changed last decides them.
                if (!Set(ref _statusZug, value)) return;
                IsTextVisible = _statusZug != ERingMeasureStatus.eNotMeasured;
                IsControlVisible = _statusZug == ERingMeasureStatus.eMeasuring;
            }
        }

        public override void StartDeviceMeasuring(int measureProgramId)
        {
            // Starting the draft while the ring runs ends the ring and continues into the same
            // record. The started status is set last, so its visibility stays in charge.
            if (measureProgramId == _zugID)
            {
                if (StatusRing == ERingMeasureStatus.eMeasuring)
                {
                    StatusRing = ERingMeasureStatus.eMeasured;
                    AppendMeasurement = true;
                }
                StatusZug = ERingMeasureStatus.eMeasuring;
            }
            else if (measureProgramId == _ringID)
            {
                if (StatusZug == ERingMeasureStatus.eMeasuring)
                {
                    StatusZug = ERingMeasureStatus.eMeasured;
                    AppendMeasurement = true;
                }
                else
                {
                    // Starting the ring without a running draft resets the draft, which hides text
                    // and control until the ring status below shows them again.
                    StatusZug = ERingMeasureStatus.eNotMeasured;
                }
                StatusRing = ERingMeasureStatus.eMeasuring;
            }
        }

        public override void StopDeviceMeasuring()
        {
            // The base call clears the purge-limit latch first.
            base.StopDeviceMeasuring();
            if (StatusRing == ERingMeasureStatus.eMeasuring)
            {
                StatusRing = ERingMeasureStatus.eMeasured;
                AppendMeasurement = false;
            }
            if (StatusZug == ERingMeasureStatus.eMeasuring)
            {
                StatusZug = ERingMeasureStatus.eMeasured;
                AppendMeasurement = false;
            }
            // Hides the control even when no status changed, e.g. when stop is called twice.
            IsControlVisible = false;
        }
    }
}
