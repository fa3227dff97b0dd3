/*
 * Sets up the CYMEMEX exchange screen. It sends the value 1 on the template selector token, and
 * each LiveMeasurementContainer message decodes the input file again when the helper is valid.
 */
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Helper;
using VelvaNix.ViewModel.DataExchange;

namespace VelvaNix.ViewModel.Cymemex.Exchange
{
    /// <summary>
    /// Exchange screen for the CYMEMEX file workflow. The exchange direction read from the file decides
    /// which tab opens first.
    /// </summary>
    public class CymemexDataExchangeGeneralViewModel : DataExchangeGeneralViewModel
    {
        public CymemexDataExchangeGeneralViewModel()
        {
            MessengerInstance.Send(1, ViewModelLocator.MyDataTemplateSelector);

            MessengerInstance.Register<Model.LiveMeasurementContainer>
                (
                this, container =>
                {
                    if (CymemexHelper.IsValid)
                    {
                        // Outside a single start, the pending multi-measurement is finished before
                        // the file is decoded again.
                        if (CymemexHelper.ReturnType != CymemexState.SingleStart)
                            CymemexHelper.Instance.MultiMeasurementFinished();

                        CymemexEncoding.Decode(CymemexHelper.InputFile, CymemexHelper.Type);
                    }
                }
                , false
                );

            // Any other state leaves SelectedIndex unchanged.
            switch (CymemexHelper.Type)
            {
                case CymemexState.InstrumentToPc:
                    SelectedIndex = 0;
                    break;

                case CymemexState.PcToInstrument:
                    SelectedIndex = 1;
                    break;
            }
        }
    }
}
