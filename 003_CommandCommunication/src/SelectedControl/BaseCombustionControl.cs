/*
 * Abstract intermediate base for combustion-type selections; it adds nothing to
 * BaseSelectedControl and passes every constructor argument through.
 */
using CommandCommunication.Interface;
using GalaSoft.MvvmLight;

namespace CommandCommunication.SelectedControl
{
    public abstract class BaseCombustionControl : BaseSelectedControl
    {
        protected BaseCombustionControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }
    }
}
