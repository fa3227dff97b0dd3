namespace DatabaseClasses
{
    /// <summary>
    /// A row of the local database: ID is the primary key, 0 until the row is first stored.
    /// </summary>
    public interface IDBObject
    {
        int ID { get; set; }

        bool IsSavedInDB { get; }
    }
}
