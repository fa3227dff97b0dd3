/*
 * MvvmLight message carrying one MeasurementImage, fixed at construction because its setter is
 * private.
 */
using ClientModels.Models.Measurement;
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.Message
{
    public class SelectedImageMessage : MessageBase
    {
        public MeasurementImage Image { get; private set; }

        public SelectedImageMessage(MeasurementImage image)
        {
            Image = image;
        }
    }
}
