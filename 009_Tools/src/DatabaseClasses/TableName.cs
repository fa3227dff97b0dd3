namespace DatabaseClasses
{
    /// <summary>
    /// Result row of the query over sqlite_master that lists the tables.
    /// </summary>
    public class TableName
    {
        public string Archiv { get; set; }
    }
}
