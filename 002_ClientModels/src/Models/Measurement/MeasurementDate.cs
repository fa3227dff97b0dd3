/*
 * Abstract base for a measurement's date, stored as the 8-byte Ticks value of the DateTime. It
 * also links the measurement to at most one site and one employee through TableReferenceModel
 * rows. Each row uses the link type as TypeId, the site or employee ID as RefId1 and this blob's
 * ID as RefId2. The save methods delete the existing rows before writing one new row, so BlobModel
 * must already hold a stored ID before they are called.
 */
using DatabaseClasses;
using System;
using System.Collections.Generic;
using Tools.Helper;

namespace ClientModels.Models.Measurement
{
    public abstract class MeasurementDate : BlobContainer
    {
        protected MeasurementDate(IBlobRepository repo) => Repo = repo;

        private DateTime? _date;
        public DateTime? Date
        {
            // An unset date becomes the current time the first time it is read, so Date.Value in
            // GetBlobData always has a value.
            get => _date ?? (_date = DateTime.Now);
            set
            {
                // DateString is only rewritten for a non-null date, so setting null keeps the
                // previous text.
                if (Set(ref _date, value) && _date.HasValue)
                    DateString = _date.Value.ToString(FormatHelper.GetCultureInfo());
            }
        }

        private string _dateString;
        public string DateString
        {
            get => _dateString;
            set => Set(ref _dateString, value);
        }

        private SiteModel _site;
        public SiteModel Site
        {
            get => _site;
            set => Set(ref _site, value);
        }

        private EmployeeModel _employee;
        public EmployeeModel Employee
        {
            get => _employee;
            set => Set(ref _employee, value);
        }

        public override byte[] GetBlobData() => BitConverter.GetBytes(Date.Value.Ticks);

        public override void OnBlobSuccess(List<byte> response)
        {
            // A response shorter than 8 bytes leaves the date unchanged.
            if (response.Count >= sizeof(long))
            {
                var ticks = BitConverter.ToInt64(response.ToArray(), 0);
                Date = new DateTime(ticks);
            }
        }

        public override void ResetBlob()
        {
            base.ResetBlob();
            // After a reset, the next read of Date gives the current time again through the lazy
            // getter.
            Date = null;
        }

        public void DeleteSiteReference()
        {
            // Every reference row of this type whose RefId2 is this blob's ID is removed, not only
            // the first one.
            var entries = Repo.GetTableRefWithTypIDAndRef2((int)ETableRefType.MeasurementsSites, BlobModel.ID);
            foreach (var entry in entries)
                Repo.DeleteObject(entry);
            Site = null;
        }

        public void SaveSiteReference(SiteModel site)
        {
            // Clearing first means that after the save only the new link exists for this
            // measurement, for example RefId1 = 5, RefId2 = 12 for site 5.
            DeleteSiteReference();
            Site = site;

            var model = new TableReferenceModel
            {
                TypeId = (int)ETableRefType.MeasurementsSites,
                RefId1 = site.ID,
                RefId2 = BlobModel.ID
            };
            Repo.SaveObject(model);
        }

        public void DeleteEmployeeReference()
        {
            // Same pattern as the site links, but keyed on the employee link type.
            var entries = Repo.GetTableRefWithTypIDAndRef2((int)ETableRefType.MeasurementsEmployees, BlobModel.ID);
            foreach (var entry in entries)
                Repo.DeleteObject(entry);
            Employee = null;
        }

        public void SaveEmployeeReference(EmployeeModel employee)
        {
            DeleteEmployeeReference();
            Employee = employee;

            var model = new TableReferenceModel
            {
                TypeId = (int)ETableRefType.MeasurementsEmployees,
                RefId1 = employee.ID,
                RefId2 = BlobModel.ID
            };
            Repo.SaveObject(model);
        }
    }
}
