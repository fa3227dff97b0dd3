using DadexModels.Model;
using SELROVIA.DADEx.Types;
using ClientModels.Models;
using VelvaNix.Interface;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.Model
{
    /// <summary>
    /// Groups readings taken at equal intervals into one series. The series itself is never saved;
    /// only its selected readings are.
    /// </summary>
    public class DataExchangeAutomatikMeasure : DataExchangeMeasurement
    {
        private DataExchangeMeasurement _first;

        #region PublicMethods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dem"></param>
        public DataExchangeAutomatikMeasure(DataExchangeMeasurement dem)
        {
            Items = new System.Collections.ObjectModel.ObservableCollection<IDataExchangeItem>();
            // While fewer than two items exist, every reading is accepted, so the first reading
            // passed in is always added and Items[0] exists afterwards.
            CheckAddMeasurement(dem);
        }

        /// <summary>
        /// Check if the measurement is of the same type as the first item of the list
        /// </summary>
        /// <param name="dem"></param>
        /// <returns></returns>
        private bool IsSameTypeAsOthers(DataExchangeMeasurement dem)
        {
            // The type is compared against the first item only, using the Equals of
            // DataExchangeMeasurement.
            DataExchangeMeasurement first = this.Items.FirstOrDefault() as DataExchangeMeasurement;
            if (first != null)
                return first.Equals(dem);
            return false;
        }

        /// <summary>
        /// Check if the interval between the last two items is the same as the interval between the last item and the measurement
        /// </summary>
        /// <param name="dem"></param>
        /// <returns></returns>
        private bool HasSameInterval(DataExchangeMeasurement dem)
        {
            if (this.Items.Count < 2)
                return false;

            DataExchangeMeasurement secondLast = this.Items[this.Items.Count - 2] as DataExchangeMeasurement;
            DataExchangeMeasurement last = this.Items[this.Items.Count - 1] as DataExchangeMeasurement;
            TimeSpan lastInterval = last.Date.Subtract(secondLast.Date);
            TimeSpan newInterval = dem.Date.Subtract(last.Date);
            // Exact TimeSpan equality with no tolerance. With items at 10:00:00 and 10:00:30, the
            // next reading must be at exactly 10:01:00, or it starts a new series.
            return lastInterval == newInterval;
        }

        /// <summary>
        /// Check if the measurement belongs to this automatic measurement
        /// </summary>
        /// <param name="dem"></param>
        /// <returns></returns>
        private bool BelongsItemToAutoMeasure(DataExchangeMeasurement dem)
        {
            // The first two readings are taken without a type or interval check; their spacing
            // fixes the interval that every later reading must match.
            if (this.Items.Count < 2)
                return true;
            if (!IsSameTypeAsOthers(dem))
                return false;
            return HasSameInterval(dem);
        }

        /// <summary>
        /// Check if the types are the same and if the items exists of atleast 2 measurements and if there is the same interval between the timestamps. If they belong together, the measureItem added to the list. 
        /// </summary>       
        /// <param name="dem"></param>
        /// <returns>Return true, if the Measurement belongs to this automatic measurement</returns>
        public bool CheckAddMeasurement(DataExchangeMeasurement dem)
        {
            if (BelongsItemToAutoMeasure(dem))
            {
                // Only accepted readings are subscribed, so selection changes on any child reach
                // OnSelectionChanged.
                dem.SelectionChanged += new Action<IDataExchangeItem>(OnSelectionChanged);
                Items.Add(dem);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check if there are atleast more than 3 measurements
        /// </summary>
        /// <returns></returns>
        public bool IsValidAutoMeasure()
        {
            // Count > 3 means at least four readings; a series of two or three readings is not
            // valid.
            return this.Items.Count > 3;
        }

        private DataExchangeMeasurement GetFirstSelected()
        {
            return this.Items.FirstOrDefault(it => it.IsSelected) as DataExchangeMeasurement;
        }

        /// <summary>
        /// Take the first item from the list and set the properties
        /// </summary>
        public void ReadValuesFromFirst()
        {
            // The first selected reading wins; with nothing selected, the first reading of the
            // series is used.
            DataExchangeMeasurement first = GetFirstSelected();

            if (first == null)
            {
                first = this.Items[0] as DataExchangeMeasurement;
            }

            this.Date = first.Date;
            this.Label = first.Label;
            // Resource text followed by the item count, so five readings end in " (5)".
            this.Status = string.Format("{0} ({1})", Resources.AutomaticMeasurement, this.Items.Count);
        }

        /// <summary>
        /// Save the measureItems to the database. But not the automatic measurement
        /// </summary>
        /// <returns></returns>
        public override bool SaveToDB()
        {
            // Kept in a field because SaveToDB(site) uses it afterwards for the site reference.
            // With no selected reading, nothing is saved.
            this._first = this.GetFirstSelected();
            if (this._first == null)
                return false;
            // The blob ID of this reading's MeasurementDate is used for every child, so nothing is
            // saved unless GetBlobs succeeds.
            if (this._first.GetBlobs())
            {
                var blobs = new List<DatabaseClasses.DBBlobModel>();
                this.Items.ToList().ForEach(delegate (IDataExchangeItem item)
                {
                    if (item.IsSelected)
                        blobs.Add((item as DataExchangeMeasurement).MeasureValues.GetBlobModel(this._first.MeasurementDate.BlobModel.ID));
                });
                var countOfBlobs = Database.RepositoryAccess.Repo.SaveObjects(blobs);
                // True only if the repository saved every blob in the list.
                return countOfBlobs == blobs.Count;
            }
            return false;
        }

        /// <summary>
        /// Create an own function, because the ids are not the same like on base class. - It is a subclass of the base class and the for automatic measurements only few methods are needed
        /// </summary>
        /// <returns></returns>
        private List<MeasurementID32> GetAllMeasurementIDs()
        {
            var allMeasurementIDs = new List<MeasurementID32>();

            foreach (var item in this.Items)
            {
                if (!item.IsSelected)
                    continue;

                if (item is DataExchangeMeasurement)
                {
                    var dem = item as DataExchangeMeasurement;
                    foreach (var mid in dem.DirectoryWriter.IDsToWrite)
                    {
                        // A reading's IDs are added only if the same MeasurementID and UnitID pair
                        // is not already listed; only selected readings contribute.
                        if (!allMeasurementIDs.Any(mid32 => mid32.MeasurementID == mid.MeasurementID && mid32.UnitID == mid.UnitID))
                        {
                            allMeasurementIDs.Add(mid);
                        }
                    }
                }
            }

            return allMeasurementIDs;
        }

        /// <summary>
        /// Check, what measurement items are missing for a full automatic measurement and add new items to the automaticMeasureUnits
        /// </summary>
        public void CheckMeasureValues()
        {
            var allMeasurementIDs = this.GetAllMeasurementIDs();

            // The union of IDs across the selected readings is handed on, so each reading can be
            // checked against the same full set.
            this.AddMissingMeasurementIDToItems(allMeasurementIDs);
        }

        /// <summary>
        /// Save the the automatic measurement and all child elements
        /// </summary>
        /// <param name="site"></param>
        /// <returns></returns>
        public override bool SaveToDB(SiteModel site)
        {
            // Runs before saving, so any change it makes to the readings is in the saved blobs.
            this.CheckMeasureValues();
            if (this.SaveToDB())
            {
                // A null site still saves the readings, just without a site reference.
                if (site != null)
                    this._first.MeasurementDate.SaveSiteReference(site);
                return true;
            }
            return false;
        }


        #endregion
    }
}
