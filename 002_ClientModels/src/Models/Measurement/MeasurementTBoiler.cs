/*
 * Integer measurement stored under blob type 13; null, zero or negative values count as not
 * selected and print as "---".
 */
namespace ClientModels.Models.Measurement
{
    public class MeasurementTBoiler : MeasurementIntValue
    {
        public bool IsSelected => Value > 0;
        
        protected override int GetTypeID() => 13;
        
        public override string ToString()
        {
            if (!IsSelected)
                return "---";
            return $"{Value}";
        }
    }
}
