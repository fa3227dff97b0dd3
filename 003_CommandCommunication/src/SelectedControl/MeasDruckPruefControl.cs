/*
 * Takes all defaults and flags from BaseTrgiSelectedControl and differs only by reporting the Trgi
 * type.
 */
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class MeasDruckPruefControl : BaseTrgiSelectedControl
    {
        public MeasDruckPruefControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        public override TrType IsTrType { get { return TrType.Trgi; } }
    }
}
