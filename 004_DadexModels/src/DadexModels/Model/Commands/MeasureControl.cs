/*
 * Extends MessInfoModel with the selected control and the save button state. Changing
 * SelectedControl recomputes whether the save button is visible from the control's save permission
 * and the secure-element flag. ResetToPreviousProgram restores the prior measure program and
 * renames the controls to match.
 */
using DatabaseClasses;
using SELROVIA.DADEx.XmlResources;
using CommandCommunication.SelectedControl;

namespace DadexModels.Model.Commands
{
    public class MeasureControl : MessInfoModel
    {
        public MeasureControl(IBlobRepository repo)
            : base(repo)
        {
        }

        public BaseSelectedControl SelectedControl
        {
            get
            {
                return this._selectedControl;
            }
            set
            {
                if (this.Set(ref this._selectedControl, value))
                {
                    // Visibility is recomputed only here; setting IsSaveSecureElementEnabled alone
                    // leaves IsSaveBtnVisible unchanged until the control changes.
                    this.CheckShowSaveBtn();
                }
            }
        }

        public bool IsSaveSecureElementEnabled
        {
            get
            {
                return this._isSaveSecureElementEnabled;
            }
            set
            {
                this.Set(ref this._isSaveSecureElementEnabled, value);
            }
        }

        public bool IsSaveBtnVisible
        {
            get
            {
                return this._isSaveBtnVisible;
            }
            set
            {
                this.Set(ref this._isSaveBtnVisible, value);
            }
        }

        /// <summary>
        /// True only when a control is selected, it reports a medium available, and the selected
        /// fuel ID is 100.
        /// </summary>
        public bool HasNoMedium => this.SelectedControl != null && this.SelectedControl.IsMediumAvailable && this.SelectedFuelId == 100;

        private void CheckShowSaveBtn()
        {
            // With no control selected, the current visibility is kept as it was.
            if (this.SelectedControl != null)
            {
                this.IsSaveBtnVisible = this.SelectedControl.IsSaveAllowed && this.IsSaveSecureElementEnabled;
            }
        }

        public void ResetToPreviousProgram(IResourceLoader<Controls> controls)
        {
            // The previous program is restored unless it is 7, in which case the current ID stays.
            this._selectedMeasureId = _prevSelectedMeasureId != 7 ? this._prevSelectedMeasureId : this._selectedMeasureId;
            this.SetControlsNameWith(controls, SelectedMeasureId);
        }

        private CommandCommunication.SelectedControl.BaseSelectedControl _selectedControl;
        private bool _isSaveSecureElementEnabled;
        private bool _isSaveBtnVisible;
    }
}
