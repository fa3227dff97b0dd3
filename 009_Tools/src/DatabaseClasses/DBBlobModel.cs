using SQLite;

namespace DatabaseClasses
{
    /// <summary>
    /// One stored measurement part: its bytes under a type ID, referenced to the ID of its parent
    /// blob (0 for a measurement's date blob).
    /// </summary>
    public class DBBlobModel : IDBObject
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public int TypeId { get; set; }

        [Indexed]
        public int ReferenceId { get; set; }

        public byte[] Data { get; set; }

        [Ignore]
        public bool IsSavedInDB => ID > 0;
    }
}
