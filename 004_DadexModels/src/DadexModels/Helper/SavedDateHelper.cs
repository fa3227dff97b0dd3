/*
 * Converts a raw time value in the unit selected by unitId into seconds and divides it by count,
 * giving the time per item.
 */
using DadexModels.Model;
using DadexModels.Model.Commands;
using SELROVIA.DADEx.Types;

namespace DadexModels.Helper
{
    public static class SavedDateHelper
    {
        public static double GetDeltaT(uint unitId, double value, uint count)
        {
            double result;
            // Ids 50 to 53 scale by 1, 60, 3600 and 86400, and any other id is taken as seconds.
            // For example, id 52 with value 2 and count 4 gives 2 * 3600 / 4 = 1800. The division
            // is done in double, so a count of 0 gives infinity or NaN rather than an exception.
            switch (unitId)
            {
                case 50:
                    result = value/ count;
                    break;
                case 51:
                    result = value * 60 / count;
                    break;
                case 52:
                    result = value * 60 * 60 / count;
                    break;
                case 53:
                    result = (value * 60 * 60 * 24) / count;
                    break;
                default:
                    result = value / count;
                    break;
            }
            return result;
        }
    }
}
