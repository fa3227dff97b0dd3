using System.Collections.Generic;

namespace DatabaseClasses
{
    /// <summary>
    /// Storage of measurement blobs and of the reference rows that link them to sites and
    /// employees.
    /// </summary>
    public interface IBlobRepository : IBaseRepository
    {
        IEnumerable<DBBlobModel> GetBlobsWithRefID(int refID, bool waitCursor = true);

        IEnumerable<DBBlobModel> GetBlobsWithTypID(int typID, bool silent = false);

        IEnumerable<DBBlobModel> GetBlobsWithTypIDAndRefID(int typID, int refID, bool silent = false);

        int DeleteBlob(DBBlobModel blob, bool silent, bool waitCursor = true);

        IEnumerable<TableReferenceModel> GetTableRefWithTypIDAndRef1(int typID, int ref1, bool silent = false);

        IEnumerable<TableReferenceModel> GetTableRefWithTypIDAndRef2(int typID, int ref2, bool silent = false);

        IEnumerable<TableReferenceModel> GetTableRefWithTypIDAndRef2s(int typID, int[] ref2s, bool silent = false);
    }
}
