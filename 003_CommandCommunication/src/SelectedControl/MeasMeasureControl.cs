/*
 * Declares control variants for individual measurement types, each a thin subclass of
 * BaseSelectedControl, BaseCombustionControl or BaseTrgiSelectedControl. The variants differ only
 * in the default value IDs offered for the table and the graph, in flags switched off or on, and,
 * in the Trgi family, in the TrType they report. Each ID override builds a new list on every call,
 * so a caller that changes the returned list does not alter later defaults. Members that are not
 * overridden keep the base class behaviour.
 */
using CommandCommunication.Types;

namespace CommandCommunication.SelectedControl
{
    /// <summary>
    /// Table defaults are IDs 20 to 30 in steps of two. The graph gets only the first two of them,
    /// in the same order.
    /// </summary>
    public class MeasSolidControl : BaseSelectedControl
    {
        public MeasSolidControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }

        protected override System.Collections.Generic.List<int> GetDefaultTableIDs()
        {
            return new System.Collections.Generic.List<int>() { 20, 22, 24, 26, 28, 30 };
        }

        protected override System.Collections.Generic.List<int> GetDefaultGraphIDs()
        {
            return new System.Collections.Generic.List<int>() { 20, 22 };
        }

        /// <summary>
        /// IsO2RefVisible is the only flag switched off here; IsFuelVisible and IsPurgeLimitAllowed
        /// keep their inherited values.
        /// </summary>
        public override bool IsO2RefVisible
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Table defaults are 60, 54 and 56 in that order, and the graph takes the first two.
    /// </summary>
    public class MeasStroemMeasControl : BaseSelectedControl
    {
        public MeasStroemMeasControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }

        /// <summary>
        /// 60 comes first although it is the largest ID, so consumers see the list order, not
        /// numeric order.
        /// </summary>
        protected override System.Collections.Generic.List<int> GetDefaultTableIDs()
        {
            return new System.Collections.Generic.List<int>() { 60, 54, 56 };
        }

        protected override System.Collections.Generic.List<int> GetDefaultGraphIDs()
        {
            return new System.Collections.Generic.List<int>() { 60, 54 };
        }

        /// <summary>
        /// IsFuelVisible, IsPurgeLimitAllowed and IsO2RefVisible are all forced to false, whatever
        /// the base class returns.
        /// </summary>
        public override bool IsFuelVisible
        {
            get { return false; }
        }

        public override bool IsPurgeLimitAllowed
        {
            get { return false; }
        }

        public override bool IsO2RefVisible
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Has the same IDs and flags as MeasStroemMeasControl, so the two differ only in their type.
    /// </summary>
    public class MeasTemperatureControl : BaseSelectedControl
    {
        public MeasTemperatureControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }

        protected override System.Collections.Generic.List<int> GetDefaultTableIDs()
        {
            return new System.Collections.Generic.List<int>() { 60, 54, 56 };
        }

        protected override System.Collections.Generic.List<int> GetDefaultGraphIDs()
        {
            return new System.Collections.Generic.List<int>() { 60, 54 };
        }

        public override bool IsFuelVisible
        {
            get { return false; }
        }

        public override bool IsPurgeLimitAllowed
        {
            get { return false; }
        }

        public override bool IsO2RefVisible
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Uses the same default IDs as MeasSolidControl but derives from BaseCombustionControl. It
    /// turns off IsPurgeLimitAllowed and IsFuelVisible, while IsO2RefVisible is inherited.
    /// </summary>
    public class MeasTestControl : BaseCombustionControl
    {
        public MeasTestControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }

        /// <summary>
        /// These are separate literals from MeasSolidControl's lists, so changing one leaves the
        /// other as it is.
        /// </summary>
        protected override System.Collections.Generic.List<int> GetDefaultTableIDs()
        {
            return new System.Collections.Generic.List<int>() { 20, 22, 24, 26, 28, 30 };
        }

        protected override System.Collections.Generic.List<int> GetDefaultGraphIDs()
        {
            return new System.Collections.Generic.List<int>() { 20, 22 };
        }

        public override bool IsPurgeLimitAllowed
        {
            get { return false; }
        }

        public override bool IsFuelVisible
        {
            get { return false; }
        }
    }


    /// <summary>
    /// MeasTRFDichtControl and MeasTRFFestControl both report TrType.Trf and override nothing else,
    /// so they behave alike apart from their type.
    /// </summary>
    public class MeasTRFDichtControl : BaseTrgiSelectedControl
    {
        public MeasTRFDichtControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID)
        { }

        public override TrType IsTrType
        {
            get { return TrType.Trf; }
        }
    }

    public class MeasTRFFestControl : BaseTrgiSelectedControl
    {
        public MeasTRFFestControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID)
        { }

        public override TrType IsTrType
        {
            get { return TrType.Trf; }
        }
    }


    /// <summary>
    /// Reports TrType.Trgi. Every other setting comes from BaseTrgiSelectedControl.
    /// </summary>
    public class MeasTRGIBelastPruefControl : BaseTrgiSelectedControl
    {
        public MeasTRGIBelastPruefControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID)
        { }

        public override TrType IsTrType
        {
            get { return TrType.Trgi; }
        }
    }

    /// <summary>
    /// This class and the following subclasses down to MeasTRWIBelDN50Control override nothing.
    /// IsTrType and every other setting come from BaseTrgiSelectedControl.
    /// </summary>
    public class MeasTRGIDichtPruefControl : BaseTrgiSelectedControl
    {
        public MeasTRGIDichtPruefControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }
    }

    public class MeasTRGIFluePruefControl : BaseTrgiSelectedControl
    {
        public MeasTRGIFluePruefControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }
    }

    public class MeasTRGIGebrauchPruefControl : BaseTrgiSelectedControl
    {
        public MeasTRGIGebrauchPruefControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }
    }

    public class MeasTRGILeitPruefControl : BaseTrgiSelectedControl
    {
        public MeasTRGILeitPruefControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }
    }


    public class MeasTRWIBelDN100Control : BaseTrgiSelectedControl
    {
        public MeasTRWIBelDN100Control(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }
    }

    public class MeasTRWIBelDN50Control : BaseTrgiSelectedControl
    {
        public MeasTRWIBelDN50Control(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }
    }



    /// <summary>
    /// Offers no default values, since both ID lists are empty. IsChangeAllowed, IsStartVisible,
    /// IsSaveAllowed, IsPurgeLimitAllowed, IsFuelVisible and IsO2RefVisible are all false, while
    /// IsStopAllowed is not overridden and keeps its inherited value.
    /// </summary>
    public class NoMeasAvailableControl : BaseSelectedControl
    {
        public NoMeasAvailableControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        protected override System.Collections.Generic.List<int> GetDefaultGraphIDs()
        {
            return new System.Collections.Generic.List<int>();
        }

        protected override System.Collections.Generic.List<int> GetDefaultTableIDs()
        {
            return new System.Collections.Generic.List<int>();
        }

        public override bool IsChangeAllowed
        {
            get { return false; }
        }

        public override bool IsStartVisible
        {
            get { return false; }
        }

        public override bool IsSaveAllowed
        {
            get { return false; }
        }

        public override bool IsPurgeLimitAllowed
        {
            get { return false; }
        }

        public override bool IsFuelVisible
        {
            get { return false; }
        }

        public override bool IsO2RefVisible
        {
            get { return false; }
        }

        /// <summary>
        /// This is the one flag the class turns on rather than off.
        /// </summary>
        public override bool IsOnlyOneSecondIntervalAllowed
        {
            get { return true; }
        }
    }

}
