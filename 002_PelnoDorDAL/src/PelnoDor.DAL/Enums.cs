/*
 * Groups nested enums naming SQLite commands, queries, tables and constant keys; because they are
 * nested in a class, callers refer to them as Enums.SqliteCommands and so on.
 */
namespace PelnoDor.DAL
{
    public class Enums
    {
        public enum SqliteCommands
        {
            /// <summary>
            /// DropTable is pinned at 0 and each later member counts up by one, so inserting or
            /// reordering members shifts the numbers of all that follow.
            /// </summary>
            DropTable = 0,
            UpdateConstant,
            InsertOrUpdateTaskPlaceDescription,
            UpdateJobDescription,
            DeleteJobDescription,
            InsertCompany,
            UpdateCompany,
            DeleteCompany,
            InsertJobDescriptionCompany,
            DeleteJobDescriptionCompany,
        }

        public enum SqliteQueries
        {
            /// <summary>
            /// This also counts from 0, so GetCompany is 5 and GetJobDescriptionCompany is 6.
            /// </summary>
            GetConstants = 0,
            GetTaskPlaceDescriptions,
            InsertJobDescription,
            GetJobDescriptions,
            GetJobDescriptionsByCompanyID,
            GetCompany,
            GetJobDescriptionCompany,
        }

        public enum SqliteTables
        {
            Constants,
            Company,
            JobDescriptions,
            JobDescriptionCompany,
        }

        public enum Constant
        {
            LogoImageStr,
            Header,
            Footer,
            RoaUseDistance,
            CemImplicitPercentage,
            CemAutoGraph,
            CemUseDistance,
            CemDoubleClickOnLimitToSelectFile,
            DBUpdatedVersion,
            CemGraphWithoutZoom,
            CemUseNew2023ELaw,
            CemAverageFeature,
            CemZonizationThresholdLevel,
            CemWarningThresholdHighlight,
            UseZeroAreaColumns,
        }
    }
}
