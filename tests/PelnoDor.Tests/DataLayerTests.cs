/*
 * Exercises the data layer directly against the shared database: the constants cache, the mapping
 * of a joined row onto linked objects, and how commands and queries report failure. Each test
 * writes through SqliteManager and reads back through a query or through Cache. The failure test
 * breaks the schema on purpose, with renamed tables and a blocking trigger, and restores it in
 * finally blocks. This matters because tests run one at a time on the same database, and later
 * tests need the original tables.
 */
using System;
using System.Linq;
using PelnoDor.DAL;
using PelnoDor.DAL.DbModels;
using PelnoDor.Shared;
using Xunit;
using static PelnoDor.DAL.Enums;

namespace PelnoDor.Tests
{
    public class DataLayerTests
    {
        public DataLayerTests()
        {
            // Runs before every test, but Database.Create only runs the schema script the first
            // time in the process.
            Database.Create();
        }

        [Fact]
        public void CacheReadsTheSchemaConstantAndWhatUpdateConstantWrites()
        {
            Cache cache = Cache.GetInstance();
            // The expected value is the one the schema script stores; no test writes this
            // constant.
            Assert.Equal("pack://application:,,,/logo.png", cache.GetConstant<string>(Constant.LogoImageStr));
            // the defaults have the types that Preferences and the CEM report read them with
            Assert.False(cache.GetConstant<bool>(Constant.CemWarningThresholdHighlight));
            Assert.Equal(0, cache.GetConstant<int>(Constant.UseZeroAreaColumns));
            Assert.Equal(0, cache.GetConstant<int>(Constant.CemZonizationThresholdLevel));
            // Writing true and then false checks that both values are read back, and leaves false
            // stored for the tests that follow.
            cache.UpdateConstant(Constant.CemAutoGraph, true);
            Assert.True(cache.GetConstant<bool>(Constant.CemAutoGraph));
            cache.UpdateConstant(Constant.CemAutoGraph, false);
            Assert.False(cache.GetConstant<bool>(Constant.CemAutoGraph));
        }

        [Fact]
        public void JoinedRowIsMappedOntoFieldsAndMapObj()
        {
            // The apostrophe in the name checks that the value reaches the stored row unchanged
            // instead of breaking the statement.
            Assert.True(SqliteManager.ExecuteCommand(SqliteCommands.InsertCompany, "Ditta O'Neil"));
            // Last rather than Single, since rows with the same name may remain from earlier runs.
            var company = SqliteManager.ExecuteQuery<CompanyDBModel>(SqliteQueries.GetCompany).Last(c => c.Name == "Ditta O'Neil");
            // InsertJobDescription goes through ExecuteQuery because its result rows supply the
            // new ID; exactly one row is expected.
            var jd = SqliteManager.ExecuteQuery<JobDescriptionDBModel>(SqliteQueries.InsertJobDescription, "Saldatore", "Saldatura ad arco");
            Assert.True(SqliteManager.ExecuteCommand(SqliteCommands.InsertJobDescriptionCompany, jd.Single().ID.ToString(), company.ID.ToString()));

            // Each link row is expected to carry the joined company and job description columns as
            // filled Company and JobDescription objects, not only the two IDs.
            var link = SqliteManager.ExecuteQuery<JobDescriptionCompanyDBModel>(SqliteQueries.GetJobDescriptionCompany).Single(l => l.CompanyID == company.ID);

            Assert.Equal("Ditta O'Neil", link.Company.Name);
            Assert.Equal(company.ID, link.Company.ID);
            Assert.Equal(jd.Single().ID, link.JobDescription.ID);
            Assert.Equal("Saldatore", link.JobDescription.Name);
            Assert.Equal("Saldatura ad arco", link.JobDescription.Description);
            // This cleanup's result is not asserted, and it does not run when an assertion above
            // fails.
            SqliteManager.ExecuteCommand(SqliteCommands.DeleteCompany, company.ID.ToString());
        }

        [Fact]
        public void FailingCommandReportsFalseAndFailingQueryThrows()
        {
            // A command on a missing table is expected to come back as false rather than as an
            // exception.
            Assert.False(SqliteManager.ExecuteCommand("INSERT INTO MissingTable VALUES (1);"));

            // Renaming the table makes the query's statement fail; the finally block renames it
            // back even when the assertion fails.
            Assert.True(SqliteManager.ExecuteCommand("ALTER TABLE TaskPlaceDescriptions RENAME TO TaskPlaceDescriptionsAside;"));
            try
            {
                Assert.ThrowsAny<Exception>(() => SqliteManager.ExecuteQuery<TaskPlaceDescriptionDBModel>(SqliteQueries.GetTaskPlaceDescriptions));
            }
            finally
            {
                SqliteManager.ExecuteCommand("ALTER TABLE TaskPlaceDescriptionsAside RENAME TO TaskPlaceDescriptions;");
            }

            // a constant that is not written is reported; constants that cannot be read are no cache of defaults
            Cache cache = Cache.GetInstance();
            // The trigger aborts every UPDATE on Constants, so the write inside UpdateConstant
            // fails and false is expected.
            Assert.True(SqliteManager.ExecuteCommand("CREATE TRIGGER ConstantsReadOnly BEFORE UPDATE ON Constants BEGIN SELECT RAISE(ABORT, 'sola lettura'); END;"));
            try
            {
                Assert.False(cache.UpdateConstant(Constant.CemAutoGraph, true));
            }
            finally
            {
                SqliteManager.ExecuteCommand("DROP TRIGGER ConstantsReadOnly;");
            }
            Assert.True(SqliteManager.ExecuteCommand("ALTER TABLE Constants RENAME TO ConstantsAside;"));
            try
            {
                // Dispose drops the current instance, so GetInstance has to build a new cache by
                // reading the table that has just been renamed away.
                cache.Dispose();
                Assert.ThrowsAny<Exception>(() => Cache.GetInstance());
            }
            finally
            {
                // Restores the table so that later reads of the constants find it again.
                SqliteManager.ExecuteCommand("ALTER TABLE ConstantsAside RENAME TO Constants;");
            }
        }
    }
}
