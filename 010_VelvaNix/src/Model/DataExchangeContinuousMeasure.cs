/*
 * Splits one measurement that holds several values per measurement ID into a series of single-step
 * measurements, then summarizes and saves them as one course. The constructor runs
 * CheckAddMeasurement, which clones the source once per step, spaces the clones by a step size
 * taken from one value model and fills each clone with that step's values. ReadValuesFromFirst
 * copies the date and label of the first selected child onto the container. SaveToDB(site) first
 * completes missing IDs, then SaveToDB() stores each selected child's values under the first
 * selected child's blob ID. _first is set by SaveToDB() and then read by SaveToDB(site).
 */
using DadexModels.Model;
using DadexModels.Model.Commands;
using SELROVIA.DADEx.XmlResources;
using SELROVIA.DADEx.Types;
using ClientModels.Models;
using VelvaNix.Interface;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.Model
{
    public class DataExchangeContinuousMeasure : DataExchangeMeasurement
    {
        /// <summary>
        /// Null until SaveToDB() runs; SaveToDB(site) relies on it only after SaveToDB() has
        /// returned true.
        /// </summary>
        private DataExchangeMeasurement _first;

        /// <summary>
        /// False when the source could not be split; Items then stays empty.
        /// </summary>
        public bool IsContinuous { get; private set; }

        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dem"></param>
        public DataExchangeContinuousMeasure(DataExchangeMeasurement dem)
        {
            // Items must exist before CheckAddMeasurement adds the step clones to it.
            Items = new System.Collections.ObjectModel.ObservableCollection<IDataExchangeItem>();
            IsContinuous = this.CheckAddMeasurement(dem);
        }

        /// <summary>
        /// Get the highest number of values stored for a single measurement id
        /// </summary>
        /// <param name="dem"></param>
        private static uint GetMaxCount(DataExchangeMeasurement dem)
        {
            // A null MeasureValues or Collection makes the comparison false, so such a measurement
            // counts as a single step.
            if (dem.MeasureValues?.Collection?.Count > 0)
            {
                // Groups by the numeric ID only, ignoring the unit; IDs A, A, A, B give counts 3
                // and 1, so the result is 3.
                var countGroup = dem.MeasureValues.Collection.GroupBy(mv => mv.MeasurementID.MeasurementID)
                    .Where(group => group.Count() > 0)
                    .Select(group => new { Key = group.Key, Count = (uint)group.Count() });
                uint max = countGroup.Max(x => x.Count);
                return max;
            }
            // A result of 1 stops any split, because CheckAddMeasurement needs more than one step.
            return 1U;
        }

        /// <summary>
        /// Gives the distinct entries of IDsToWrite, compared by MeasurementID32 equality, or null
        /// when there is no DirectoryWriter.
        /// </summary>
        private static IEnumerable<MeasurementID32> GetCountOfIds(DataExchangeMeasurement dem)
        {
            if (dem.DirectoryWriter == null)
                return null;
            else
                return dem.DirectoryWriter.IDsToWrite.ToList().GroupBy(mv => mv)
                   .Where(group => group.Count() > 0)
                   .Select(group => group.Key);
        }

        /// <summary>
        /// The first value model with numeric ID 346U supplies the unit and first value from which
        /// the step size is derived.
        /// </summary>
        private static MeasurementValueModel GetValueModel(DataExchangeMeasurement dem)
        {
            if (dem.MeasureValues == null)
                return null;
            else return dem.MeasureValues.Collection.FirstOrDefault(m => m.MeasurementID.MeasurementID == 346U);
        }

        /// <summary>
        /// The caller uses the result as seconds per step; -1 marks a missing value model.
        /// </summary>
        private static double GetDeltaT(MeasurementValueModel vm, uint count)
        {
            return vm !=null ? DadexModels.Helper.SavedDateHelper.GetDeltaT(vm.MeasurementID.UnitID, vm.ValueList.FirstOrDefault().Value, count) : -1;
        }

        /// <summary>
        /// Example: a maximum of 3 values and a step of 10 s give three clones, dated at the source
        /// date plus 0, 10 and 20 seconds. Returns true only when clones were added.
        /// </summary>
        private bool CheckAddMeasurement(DataExchangeMeasurement dem)
        {
            uint max = GetMaxCount(dem);
            var vm = GetValueModel(dem);
            var countIds = GetCountOfIds(dem);
            var deltaT = GetDeltaT(vm, max);
            // Without more than one value or without the step model, nothing is added.
            if (max > 1U && vm!= null)
            {
                for (int i = 0; i < max; i++)
                {
                    DataExchangeMeasurement iDEMTemp = dem.Clone() as DataExchangeMeasurement;
                    iDEMTemp.Date = dem.Date.AddSeconds(i * deltaT);
                    iDEMTemp.SetLabel(iDEMTemp.Date);
                    iDEMTemp.MeasureValues.Collection.Clear();
                    // Every step gets the same distinct ID list and its count, whether or not that
                    // ID has a value for the step.
                    iDEMTemp.DirectoryWriter.IDsToWrite = countIds.ToList();
                    iDEMTemp.DirectoryWriter.CountWrittenIDs = (uint)countIds.Count();

                    foreach (var id in countIds)
                    {
                        // Matching is by numeric ID only, so values of one ID in different units
                        // end up in the same list.
                        var list = dem.MeasureValues.Collection.Where(m => m.MeasurementID.MeasurementID == id.MeasurementID).ToList();
                        // An ID with fewer values than the step count reuses its first value for
                        // the later steps, each in a model of its own that takes the step's date.
                        var modelTemp= i >= list.Count? list.FirstOrDefault() : list[i];
                        if (i >= list.Count)
                        {
                            // The device's serial and country select the resource model whose
                            // loaders build the new value model.
                            var res = XmlRessourceFactory.Instance.GetResourceModelForDevice(dem.DeviceInfo.DeviceInfo.MIN.Serial, $"{dem.DeviceInfo.DeviceInfo.Country}");
                            modelTemp = AllMeasureValues.GetValueModel(modelTemp.Repo, modelTemp.MeasurementID, res.UnitLoader, res.MeasureLoader, (int)modelTemp.MeasurementID.UnitID);
                            // The date passed here is replaced two lines below.
                            modelTemp.AddValue(list[0].ValueList.First().Value, default);
                        }
                        // Value dates are step offsets counted from 1970-01-01, starting at one
                        // step: with a 10 s step, step 0 gets 00:00:10 and step 2 gets 00:00:30.
                        modelTemp.ValueList.FirstOrDefault().Date = new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(deltaT * i + deltaT);
                        iDEMTemp.MeasureValues.Collection.Add(modelTemp);
                    }
                    Items.Add(iDEMTemp);
                }
                // After a split the container counts as a valid measurement and starts out
                // selected.
                this.IsMeasurementOK = true;
                IsSelected = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Take the first item from the list and set the properties
        /// </summary>
        public void ReadValuesFromFirst()
        {
            // Prefers the first selected child and falls back to the first child; Status shows the
            // Course text with the child count.
            DataExchangeMeasurement first = GetFirstSelected();

            if (first == null)
            {
                first = this.Items[0] as DataExchangeMeasurement;
            }

            Date = first.Date;
            Label = first.Label;
            Status = string.Format("{0} ({1})", Resources.Course, Items.Count);
        }

        private DataExchangeMeasurement GetFirstSelected()
        {
            return this.Items.FirstOrDefault(it => it.IsSelected) as DataExchangeMeasurement;
        }

        private TimeSpan GetDuration()
        {
            // Spans from the first to the last selected child; with no selection the result is
            // zero.
            DataExchangeMeasurement first = this.Items.FirstOrDefault(item => item.IsSelected) as DataExchangeMeasurement;
            if (first != null)
            {
                DataExchangeMeasurement last = this.Items.LastOrDefault(item => item.IsSelected) as DataExchangeMeasurement;
                if (last != null)
                {
                    return last.Date.Subtract(first.Date);
                }
            }
            return TimeSpan.Zero;
        }

        /// <summary>
        /// Save the measureItems to the database. But not the automatic measurement
        /// </summary>
        /// <returns></returns>
        public override bool SaveToDB()
        {
            this._first = this.GetFirstSelected();
            if (this._first == null)
                return false;

            // GetBlobs on the first selected child must succeed, because its blob ID becomes the
            // parent ID of every other saved blob.
            if (this._first.GetBlobs())
            {
                var blobs = new List<DatabaseClasses.DBBlobModel>();
                var blobId = this._first.MeasurementDate.BlobModel.ID;
                this.Items.ToList().ForEach(delegate (IDataExchangeItem item)
                {
                    // The first selected child is left out of the list; only the other selected
                    // children are stored.
                    if (item.IsSelected && item != this._first)
                    {
                        blobs.Add((item as DataExchangeMeasurement).MeasureValues.GetBlobModel(blobId));
                    }
                });
                var countOfBlobs = Database.RepositoryAccess.Repo.SaveObjects(blobs);
                // Success means the repository reported saving exactly as many blobs as were
                // built.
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

            // Unselected children add no IDs. Duplicates by ID and unit pair are skipped, so the
            // first occurrence is kept in child order.
            foreach (var item in this.Items)
            {
                if (!item.IsSelected)
                    continue;

                if (item is DataExchangeMeasurement)
                {
                    var dem = item as DataExchangeMeasurement;
                    foreach (var mid in dem.DirectoryWriter.IDsToWrite)
                    {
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

            // The union of IDs from the selected children is passed to
            // AddMissingMeasurementIDToItems.
            this.AddMissingMeasurementIDToItems(allMeasurementIDs);
        }

        /// <summary>
        /// Save the the automatic measurement and all child elements
        /// </summary>
        /// <param name="site"></param>
        /// <returns></returns>
        public override bool SaveToDB(SiteModel site)
        {
            // IDs are completed before saving; the site reference uses _first, which SaveToDB()
            // sets. A null site skips the reference and still returns true.
            this.CheckMeasureValues();
            if (this.SaveToDB())
            {
                if (site != null)
                    this._first.MeasurementDate.SaveSiteReference(site);
                return true;
            }
            return false;
        }

        #endregion
    }
}
