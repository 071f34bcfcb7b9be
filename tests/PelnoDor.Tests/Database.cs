using PelnoDor.DAL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelnoDor.Tests
{
    // Runs the data layer's script, as the program's start does, so that a clean machine has the database.
    public static class Database
    {
        /// <summary>
        /// Test parallelization is disabled, so this flag is read and set without a lock.
        /// </summary>
        private static bool _created;

        public static void Create()
        {
            if (_created)
                return;
            Assert.True(SqliteManager.ExecuteCommand(SqliteManager.GetQuery("CreateDatabase")));
            _created = true;
        }
    }
}
