/*
 * One of three soot number readings, where SootNo (1 to 3) chooses the blob type so that each
 * reading is stored separately.
 */
namespace ClientModels.Models.Measurement
{
    public class MeasurementSootNo : MeasurementIntValue
    {
        public MeasurementSootNo(int sootNo)
        {
            SootNo = sootNo;
            Value = default(int?);
        }

        public int SootNo { get; private set; }

        /// <summary>
        /// Zero and null both count as not selected and print as "---".
        /// </summary>
        public bool IsSelected => Value > 0;

        protected override int GetTypeID()
        {
            // 1 gives 14, 2 gives 15 and 3 gives 16; any other number falls back to 14, the same
            // type as reading 1.
            switch (SootNo)
            {
                case 1:
                    return 14;
                case 2:
                    return 15;
                case 3:
                    return 16;
                default:
                    return 14;
            }
        }

        public override string ToString()
        {
            if (!IsSelected)
                return "---";
            return $"{Value}";
        }
    }
}
