/*
 * Wraps a measurement control for a selection view and ties its CO limit choice to the control's
 * database model. The constructor looks up the stored limit and selects the matching shared
 * COLimitHelper. Each later change of LimitHelper to a non-null entry writes its Limit back to the
 * model's CoLimit.
 */
using GalaSoft.MvvmLight;
using SELROVIA.DADEx.Interface;
using VelvaNix.Model;
using VelvaNix.Properties;
using VelvaNix.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.Helper
{
    public class ControlsSelection : ObservableObject, ISelection
    {
        COLimitHelper _limitHelper;

        public ControlsSelection(ControlsControl control)
        {
            Control = control;

            ControlDBModel controlDB = Model.ControlDBModel.GetControlDBModelForKey(Database.RepositoryAccess.Repo, Control.ValueID);
            // Null when no shared entry matches the stored value, and the setter then sees no
            // change and writes nothing. A match triggers InitCoLimit, which writes the same value
            // back.
            LimitHelper = COLimits.FirstOrDefault(x=>x.Limit== controlDB.CoLimit);
        }

        /// <summary>
        /// The CO limit choice is shown only for these five control Ids.
        /// </summary>
        public bool ShowCOLimitSelection => new[] { "MeasCombustion", "MeasCO", "MeasFree3", "MeasFree4", "MeasCombNoDraft" }.Contains(Id);

        public List<COLimitHelper> COLimits => COLimitHelper.AllLimits;
        public COLimitHelper LimitHelper
        {
            get => _limitHelper;
            set
            {
                if (Set(ref _limitHelper, value, "LimitHelper") && _limitHelper != null)
                    InitCoLimit();
            }
        }


        void InitCoLimit()
        {
            ControlDBModel control = Model.ControlDBModel.GetControlDBModelForKey(Database.RepositoryAccess.Repo, Control.ValueID);
            control.CoLimit = _limitHelper.Limit;
        }


        ControlsControl Control { get; set; }

        public bool IsAddItem => Control.IsAddItem;

        public bool IsUnitAvailable => Control.IsUnitAvailable;

        public string Id => Control.Id;
        public string Name => Control.Name;
        public string Unit => Control.Unit;
        public int ValueID => Control.ValueID;
        public bool IsAvailable { get => Control.IsAvailable; }
    }
}
