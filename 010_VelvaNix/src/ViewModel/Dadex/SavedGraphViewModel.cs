/*
 * Graph view model for saved measurements, built on the listening-graph base with the
 * "InitSavedSelectedValuesGraph" init message and the saved update token. When a device model
 * arrives on the management token, it resets the plot if that device is not the one that owns the
 * current selected values. The maximum time interval is turned off.
 */
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using VelvaNix.Helper;
using System.Threading.Tasks;

namespace VelvaNix.ViewModel.Dadex
{
    public class SavedGraphViewModel : ListeningGraphViewModel
    {

        public SavedGraphViewModel() : base("InitSavedSelectedValuesGraph", ViewModelLocator.UpdateSavedSelectedValuesGraph) 
        {
            MessengerInstance.Register<IMRUDeviceModel>(this, ViewModelLocator.ManagmentToken, (device) =>
            {
                // Only a loaded plot is reset, and only when the device differs from the selected
                // values' container.
                if (SelectedValues != null && Model != null)
                {
                    if (SelectedValues.Container != device)
                        ResetModel();
                }
            });
        }

        protected override Task OnInitPlotAsync(SelectedValues selectedValues)
        {
            return base.OnInitPlotAsync(selectedValues);
        }

        protected override bool UseMaxTimeInterval => false;
    }

}
