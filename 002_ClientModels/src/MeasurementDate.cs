/*
 * Abstract blob container whose blob holds a measurement date as 8 bytes of DateTime ticks. It
 * also links the measurement to a site and an employee through TableReferenceModel rows. In those
 * rows RefId1 is the site or employee ID, RefId2 is this container's blob ID, and TypeId tells the
 * two kinds apart. Saving a reference first deletes any existing rows of that kind, then sets the
 * in-memory property and stores the new row.
 */
using DatabaseClasses;
using Tools.Helper;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;

namespace ClientModels
{
    public abstract class MeasurementDate : BlobContainer
    {
		#region Properties
		private DateTime? _date;
        public DateTime? Date
        {
            // Reading an unset date stores DateTime.Now straight into the field, bypassing Set. No
            // change notification fires, and DateString is not updated by it.
            get => _date = _date ?? DateTime.Now;
            set
            {
                if (Set(ref _date, value))
                {
                    // DateString follows only non-null values; setting null leaves the previous
                    // DateString in place.
                    if (_date.HasValue)
                    {
                        DateString = _date.Value.ToString(FormatHelper.GetCultureInfo());
                    }
                }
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
		#endregion
		#region Constructor
		protected MeasurementDate(IBlobRepository repo)
        {
            Repo = repo;
        }
        #endregion

        #region Methods
        public override byte[] GetBlobData()
        {
            // Date is never null here, because the getter fills it in. BitConverter produces 8
            // bytes in the platform's byte order.
            return BitConverter.GetBytes(Date.Value.Ticks);
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // Responses shorter than 8 bytes are ignored; longer ones contribute only their first
            // 8 bytes.
            if (response.Count >= 8)
            {
                long l = BitConverter.ToInt64(response.ToArray(), 0);
                Date = new DateTime(l);
            }
        }

        public override void ResetBlob()
        {
            base.ResetBlob();
            
            // After this, the next read of Date yields the current time.
            Date = null;
        }

        public void DeleteSiteReference()
        {
            foreach (var m in Repo.GetTableRefWithTypIDAndRef2((int)ETableRefType.MeasurementsSites, BlobModel.ID))
            {
                Repo.DeleteObject(m);
            }

            Site = null;
        }

        public void SaveSiteReference(SiteModel site)
        {
            // Removing the old rows first keeps a single site link for this measurement. BlobModel
            // must already be set, since its ID keys both the delete and the new row.
            DeleteSiteReference();

            Site = site;
            TableReferenceModel m = new TableReferenceModel
            {
                TypeId = (int)ETableRefType.MeasurementsSites,
                RefId1 = site.ID,
                RefId2 = BlobModel.ID
            };
            Repo.SaveObject(m);
        }

        public void DeleteEmployeeReference()
        {
            foreach (var m in Repo.GetTableRefWithTypIDAndRef2((int)ETableRefType.MeasurementsEmployees, BlobModel.ID))
            {
                Repo.DeleteObject(m);
            }

            Employee = null;
        }

        public void SaveEmployeeReference(EmployeeModel employee)
        {
            // Same scheme as the site link, but with the employee reference type, so the two kinds
            // of link never delete each other.
            DeleteEmployeeReference();

            Employee = employee;
            TableReferenceModel m = new TableReferenceModel
            {
                TypeId = (int)ETableRefType.MeasurementsEmployees,
                RefId1 = employee.ID,
                RefId2 = BlobModel.ID
            };
            Repo.SaveObject(m);
        }
        #endregion
    }
}
