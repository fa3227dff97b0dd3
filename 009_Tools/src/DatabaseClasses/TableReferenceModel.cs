using SQLite;

namespace DatabaseClasses
{
    /// <summary>
    /// Links a site (type 1) or an employee (type 2), RefId1, to a measurement's date blob, RefId2.
    /// </summary>
    public class TableReferenceModel : IDBObject
    {
        public const int TYPE_SITEMEAS = (int)ETableRefType.MeasurementsSites;

        public enum TabRefType
        {
            RefSiteToMeasurementContainer = ETableRefType.MeasurementsSites,
            RefEmployeeToMeasurementContainer = ETableRefType.MeasurementsEmployees
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public int TypeId { get; set; }

        public int RefId1 { get; set; }

        public int RefId2 { get; set; }

        [Ignore]
        public bool IsSavedInDB => ID > 0;
    }

    public enum ETableRefType
    {
        MeasurementsSites = 1,
        MeasurementsEmployees = 2
    }
}
