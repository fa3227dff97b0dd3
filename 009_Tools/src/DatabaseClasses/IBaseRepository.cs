using System.Collections.Generic;

namespace DatabaseClasses
{
    /// <summary>
    /// Generic storage of database rows. waitCursor shows the busy cursor, silent suppresses the
    /// update message.
    /// </summary>
    public interface IBaseRepository
    {
        int SaveObject<T>(T obj, bool waitCursor = true, bool silent = false) where T : IDBObject;

        int SaveObjects<T>(IEnumerable<T> objs, bool waitCursor = true, bool silent = false) where T : IDBObject;

        int DeleteObject<T>(T obj) where T : IDBObject;

        int DeleteAll<T>();

        IEnumerable<T> GetAllObjects<T>(bool waitCursor = false) where T : new();

        T GetObjectWithID<T>(int id, bool silent = false) where T : class, IDBObject, new();
    }
}
