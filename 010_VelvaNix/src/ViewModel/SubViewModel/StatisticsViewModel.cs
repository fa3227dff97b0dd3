/*
 * Computes summary statistics for the measure values delivered by a StatisticMessage. Each message
 * replaces the stored list, and Update raises change notifications for every computed property.
 * None of the results is cached, so each read recomputes them from the list. The measurement count
 * is the longest value list. The measuring time spans the first to the last date plus one second,
 * the interval divides that time by the count, and the averaging time multiplies the interval by
 * the AvgPoints setting.
 */
using CommandCommunication.Interface;
using CommandCommunication.Message;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class StatisticsViewModel : ViewModelBase
    {
        IList<IMeasureValue> _allValues = new List<IMeasureValue>();

        public StatisticsViewModel()
        {
            MessengerInstance.Register<StatisticMessage>(this, (m) =>
            {
                _allValues = m.AllValues;
                Update();
            });
        }
        private void Update()
        {
            RaisePropertyChanged("CountMeasureValues");
            RaisePropertyChanged("CountMeasurements");
            RaisePropertyChanged("LastDate");
            RaisePropertyChanged("FirstDate");
            RaisePropertyChanged("MeasuringTime");
            RaisePropertyChanged("MeasuringInterval");
            RaisePropertyChanged("AveragingTime");
        }
        public int CountMeasureValues
        {
            get
            {
                return this._allValues.Count;
            }
        }

        public int CountMeasurements
        {
            get
            {
                // Takes the length of the longest ValueList. Max over nullable ints returns null
                // for an empty list, and ?? turns that into 0. Lists of 3 and 5 values give 5.
                return _allValues.Select(values => new { Count = (int)values.ValueList?.Count }).Max(v => (int?)v.Count) ?? 0;
            }
        }

        public DateTime? LastDate
        {
            get
            {
                if (CountMeasurements > 0)
                {
                    return SelectDate(_allValues
                        .Select(values =>
                            new
                            {
                                Date = values.GetLastDate
                            })
                        .Where(d => d.Date != DateTime.Now)
                        .Max(v => v.Date));
                }
                return null;
            }
        }

        public DateTime? FirstDate
        {
            get
            {
                if (CountMeasurements > 0)
                {

                    return SelectDate(_allValues
                            .Select(values =>
                                new
                                {
                                    Date = values.GetFirstDate
                                })
                            .Where(d => d.Date != DateTime.MinValue)
                            .Min(v => v.Date));
                }
                return null;
            }
        }

        /// <summary>
        /// A date falling on the compared day is moved to year 1 with Kind set to Local, keeping
        /// hour, minute and second but not milliseconds. For example, 08:15:30 on that day becomes
        /// 08:15:30 on DateTime's first day. Other dates pass through unchanged.
        /// </summary>
        private static DateTime SelectDate(DateTime date)
        {
            if(date.Date.Equals(new DateTime(1970, 1, 1)))
            {
                return new DateTime(1, 1, 1, date.Hour, date.Minute, date.Second, DateTimeKind.Local);
            }
            return date;
        }

        public TimeSpan? MeasuringTime
        {
            get
            {
                // The added second counts both end points: a first date of 10:00:00 and a last
                // date of 10:04:59 give 00:05:00.
                if (CountMeasurements > 0)
                    return DeleteMilliseconds(((DateTime)LastDate)
                        .Subtract((DateTime)FirstDate)
                        .Add(TimeSpan.FromSeconds(1)));
                return null;
            }
        }

        public TimeSpan? MeasuringInterval
        {
            get
            {
                if (CountMeasurements > 0 && MeasuringTime != null)
                {
                    TimeSpan timeSpan = (TimeSpan)MeasuringTime;
                    // For example, 300 seconds over 5 measurements gives 60 seconds, rounded to
                    // whole seconds.
                    return DeleteMilliseconds(TimeSpan.FromSeconds(timeSpan.TotalSeconds / CountMeasurements));
                }
                return null;
            }
        }

        /// <summary>
        /// Rounds to the nearest whole second. A fraction of 500 ms or more adds a second, and then
        /// all sub-second ticks are cut, so 2.6 s becomes 3 s and 2.4 s becomes 2 s.
        /// </summary>
        private static TimeSpan DeleteMilliseconds(TimeSpan ts)
        {
            if (ts.Milliseconds >= 500)
                ts = ts.Add(TimeSpan.FromSeconds(1));
            return ts.Subtract(TimeSpan.FromTicks(ts.Ticks % TimeSpan.TicksPerSecond));
        }

        public TimeSpan? AveragingTime
        {
            get
            {
                if(CountMeasurements > 0 && MeasuringInterval != null)
                {
                    TimeSpan timeSpan = (TimeSpan)MeasuringInterval;
                    // AvgPoints is read from the settings on every evaluation. For example, a 60 s
                    // interval with 3 points gives 180 s.
                    double avgTime = timeSpan.TotalSeconds * ClientModels.Models.SettingsModel.GetInstance(Database.RepositoryAccess.Repo).AvgPoints;
                    // Only a result longer than the interval is returned. With a positive
                    // interval, an AvgPoints of 1 or less yields null, and so does a zero
                    // interval.
                    if (avgTime > timeSpan.TotalSeconds)
                        return TimeSpan.FromSeconds(avgTime);
                }
                return null;
            }
        }
    }
}
