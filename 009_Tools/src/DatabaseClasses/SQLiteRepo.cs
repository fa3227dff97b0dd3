namespace DatabaseClasses
{
    /// <summary>
    /// Blob type IDs that the models name instead of writing the number.
    /// </summary>
    public static class SQLiteRepo
    {
        public enum EnumBlobTypeIDs
        {
            IMAGE = 7,
            TRGIFORM = 12
        }
    }
}
