using ClientModels.Models;
using DadexModels.Model.Commands;
using VelvaNix.Database;
using VelvaNix.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.Model
{
    /// <summary>
    /// A site of the device's data storage with the measurements made on it, in the import tree.
    /// The device describes a site in five lines (site number, name, name for the address, street
    /// and number, postal code and city), the same lines TransferSiteCommand sends to it.
    /// </summary>
    public class DataExchangeSite : DataExchangeItem
    {
        public DataExchangeSite(GetNameOfSiteCommand nameOfSite) : this(nameOfSite.NameOfSite)
        {
            SiteID = nameOfSite.SiteID;
        }

        public DataExchangeSite(string nameOfSite)
        {
            Import = new ImportInfo(nameOfSite);
            Label = string.Join(" ", new[] { Import.SiteNo, Import.SiteName }.Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// The site's reference on the device; its measurements carry it as their SiteID.
        /// </summary>
        public uint SiteID { get; }

        /// <summary>
        /// The site as the device describes it.
        /// </summary>
        public ImportInfo Import { get; }

        /// <summary>
        /// The site of the database the measurements are saved to; null: the site with the device's
        /// site number, if the database has one.
        /// </summary>
        public SiteModel Site { get; set; }

        public void AddItem(DataExchangeMeasurement measurement)
        {
            measurement.SelectionChanged += OnSelectionChanged;
            Items.Add(measurement);
            OnSelectionChanged(measurement);
        }

        /// <summary>
        /// Measurements of the same kind taken one after the other at the same interval (at least
        /// four, see DataExchangeAutomatikMeasure) become one automatic measurement.
        /// </summary>
        public void DetectAutoMeasure()
        {
            var measurements = Items.OfType<DataExchangeMeasurement>()
                .Where(m => !(m is DataExchangeAutomatikMeasure) && !(m is DataExchangeContinuousMeasure))
                .OrderBy(m => m.Date).ToList();
            DataExchangeAutomatikMeasure auto = null;
            foreach (var measurement in measurements)
            {
                if (auto == null || !auto.CheckAddMeasurement(measurement))
                {
                    TakeAutoMeasure(auto);
                    auto = new DataExchangeAutomatikMeasure(measurement);
                }
            }
            TakeAutoMeasure(auto);
        }

        private void TakeAutoMeasure(DataExchangeAutomatikMeasure auto)
        {
            if (auto == null || !auto.IsValidAutoMeasure())
                return;
            var index = Items.IndexOf(auto.Items[0]);
            foreach (var item in auto.Items)
            {
                item.SelectionChanged -= OnSelectionChanged;
                Items.Remove(item);
            }
            auto.ReadValuesFromFirst();
            auto.IsSelected = auto.Items.Any(i => i.IsSelected);
            auto.SelectionChanged += OnSelectionChanged;
            Items.Insert(Math.Max(0, Math.Min(index, Items.Count)), auto);
        }

        /// <summary>
        /// Puts the measurements of each automatic measurement back in its place.
        /// </summary>
        public void DissolveAutoMeasure()
        {
            foreach (var auto in Items.OfType<DataExchangeAutomatikMeasure>().ToList())
            {
                var index = Items.IndexOf(auto);
                auto.SelectionChanged -= OnSelectionChanged;
                Items.RemoveAt(index);
                foreach (var item in auto.Items.OfType<DataExchangeMeasurement>())
                {
                    item.SelectionChanged -= auto.OnSelectionChanged;
                    item.SelectionChanged += OnSelectionChanged;
                    Items.Insert(index++, item);
                }
            }
        }

        /// <summary>
        /// A measurement holding a course of values (several values per ID) becomes a
        /// DataExchangeContinuousMeasure with one step per value.
        /// </summary>
        public void CheckContinuousMeasure()
        {
            foreach (var measurement in Items.OfType<DataExchangeMeasurement>()
                .Where(m => !(m is DataExchangeAutomatikMeasure) && !(m is DataExchangeContinuousMeasure)).ToList())
            {
                var course = new DataExchangeContinuousMeasure(measurement);
                if (course.IsContinuous)
                {
                    course.ReadValuesFromFirst();
                    var index = Items.IndexOf(measurement);
                    measurement.SelectionChanged -= OnSelectionChanged;
                    course.SelectionChanged += OnSelectionChanged;
                    Items[index] = course;
                }
            }
        }

        /// <summary>
        /// Saves the selected measurements with the site (Site, else the database's site with the
        /// device's site number, else none). True when each of them was saved.
        /// </summary>
        public override bool SaveToDB()
        {
            var selected = Items.OfType<DataExchangeMeasurement>().Where(m => m.IsSelected).ToList();
            if (selected.Count == 0)
                return false;
            var site = Site ?? (string.IsNullOrEmpty(Import.SiteNo) ? null : RepositoryAccess.Repo.GetSiteForSiteNo(Import.SiteNo));
            if (site != null)
                site.Repo = RepositoryAccess.Repo;
            var result = true;
            foreach (var measurement in selected)
            {
                result &= measurement.SaveToDB(site);
            }
            return result;
        }

        /// <summary>
        /// The five lines of a site as the device stores them.
        /// </summary>
        public class ImportInfo
        {
            public ImportInfo(string text)
            {
                var lines = (text ?? string.Empty).TrimEnd('\0').Split('\n').Select(l => l.Trim('\r', '\0', ' ')).ToList();
                string Line(int i) => i < lines.Count ? lines[i] : string.Empty;
                SiteNo = Line(0);
                SiteName = Line(1);
                Name = Line(2);
                SteetAndNo = Line(3);
                var postalCodeAndCity = Line(4);
                var space = postalCodeAndCity.IndexOf(' ');
                PLZ = space > 0 ? postalCodeAndCity.Substring(0, space) : postalCodeAndCity;
                City = space > 0 ? postalCodeAndCity.Substring(space + 1).Trim() : string.Empty;
            }

            public string SiteNo { get; }
            public string SiteName { get; }
            public string Name { get; }
            public string SteetAndNo { get; }
            public string PLZ { get; }
            public string City { get; }

            public bool HasValidAddress => !string.IsNullOrEmpty(SteetAndNo) || !string.IsNullOrEmpty(PLZ) || !string.IsNullOrEmpty(City);
        }
    }
}
