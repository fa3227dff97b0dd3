/*
 * Provides one process-wide IDataRepository, which is created as an SQLRepository on the first
 * read of Repo and then shared by every later caller.
 */
using System;

namespace VelvaNix.Database
{
    public sealed class RepositoryAccess
    {
        private static readonly Lazy<IDataRepository> _lazy =
            new Lazy<IDataRepository>(() => CreateDataRepository());

        public static IDataRepository Repo => _lazy.Value;

        static IDataRepository CreateDataRepository()
        {
            return new SQLRepository();
        }

        public RepositoryAccess()
        {
        }
    }
}
