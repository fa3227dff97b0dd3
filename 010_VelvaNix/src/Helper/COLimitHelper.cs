/*
 * Observable CO limit option for selection lists. The stored value is a step of 100 ppm, while
 * 253, 254 and 255 map to the special settings named in ECOLimit; ToString gives the display text,
 * so 5 becomes "500 ppm".
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace VelvaNix.Helper
{
    public class COLimitHelper : ObservableObject
    {
        private enum ECOLimit
        {
            FlushingActive = 253,
            NoFlushing = 254,
            DeviceFlushing = 255
        }
        static List<COLimitHelper> _allLimits;

        public COLimitHelper(int limit) => Limit = limit;

        public int Limit { get => _limit; set => Set(ref _limit, value); }

        private int _limit;

        public override string ToString()
        {
            return ((ECOLimit)Limit) switch
            {
                ECOLimit.FlushingActive => Properties.Resources.FlushingActive,
                ECOLimit.NoFlushing => Properties.Resources.NoFlushing,
                ECOLimit.DeviceFlushing => Properties.Resources.UseDeviceLimit,
                _ => string.Format("{0} ppm", Limit * 100),
            };
        }

        /// <summary>
        /// Built once on first access and shared by every caller: 254, 255, then 1 through 100,
        /// which makes 102 entries. 253 can be displayed but is not offered.
        /// </summary>
        public static List<COLimitHelper> AllLimits
        {
            get
            {
                if (_allLimits == null)
                {
                    _allLimits = new List<COLimitHelper>
                    {
                        // = inactive
                        new COLimitHelper(254),

                        // = use device limit
                        new COLimitHelper(255),
                    };
                    for (int i = 1; i <= 100; i++)
                    {
                        _allLimits.Add(new COLimitHelper(i));
                    }
                }

                return _allLimits;
            }
        }
    }
}
