/*
 * Reads and writes job descriptions, companies, task place descriptions and the links between job
 * descriptions and companies by calling SqliteManager. Each method hands its arguments to a named
 * SqliteQueries or SqliteCommands entry as strings, and integer IDs are converted with ToString.
 * Two reads fetch every row and then filter in memory instead of passing a filter value to the
 * query. Linking a job description to a company needs the stored IDs of both rows, and
 * InsertJobDescription returns the ID the query reports for a new job description.
 */
using PelnoDor.DAL;
using PelnoDor.DAL.DbModels;
using static PelnoDor.DAL.Enums;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDor.ViewModels.Handlers
{
    public class JobDescriptionHandler
    {
        /// <summary>
        /// Only Name and Module are sent, so no other field of the item is written by this call.
        /// </summary>
        public void UpdateTaskPlaceDescription(TaskPlaceDescriptionDBModel item) 
        {
            SqliteManager.ExecuteCommand(SqliteCommands.InsertOrUpdateTaskPlaceDescription, item.Name, item.Module);
        }

        public List<TaskPlaceDescriptionDBModel> GetTaskPlaceDescriptions(string module) 
        {
            List<TaskPlaceDescriptionDBModel> dbList = SqliteManager.ExecuteQuery<TaskPlaceDescriptionDBModel>(SqliteQueries.GetTaskPlaceDescriptions);
            // The match ignores case, so a module of "Dock" keeps rows stored as "DOCK".
            return dbList.Where(dp => dp.Module.ToUpper() == module.ToUpper()).ToList();
        }

        public int InsertJobDescription(JobDescriptionDBModel item) 
        {

            // The insert runs as a query so that its returned rows can be read, and the new ID
            // comes from the first row.
            var results = SqliteManager.ExecuteQuery<JobDescriptionDBModel>(SqliteQueries.InsertJobDescription, item.Name, item.Description);
            var result = results.FirstOrDefault();
            return result.ID;
        }

        public void UpdateJobDescription(JobDescriptionDBModel item) 
        {
            SqliteManager.ExecuteCommand(SqliteCommands.UpdateJobDescription, item.Name, item.Description, item.ID.ToString());
        }

        public List<JobDescriptionDBModel> GetJobDescriptions() 
        {
            return SqliteManager.ExecuteQuery<JobDescriptionDBModel>(SqliteQueries.GetJobDescriptions);
        }

        public List<JobDescriptionDBModel> GetJobDescriptions(CompanyDBModel item)
        {
            // Here the company filter is applied by the query, unlike the in-memory filter in
            // GetJobDescriptionCompany.
            return SqliteManager.ExecuteQuery<JobDescriptionDBModel>(SqliteQueries.GetJobDescriptionsByCompanyID, item.ID.ToString());
        }

        public void DeleteJobDescription(JobDescriptionDBModel item) 
        {
            SqliteManager.ExecuteCommand(SqliteCommands.DeleteJobDescription, item.ID.ToString());
        }

        public void InsertCompany(CompanyDBModel item) 
        {
            SqliteManager.ExecuteCommand(SqliteCommands.InsertCompany, item.Name);
        }

        public void UpdateCompany(CompanyDBModel item) 
        {
            SqliteManager.ExecuteCommand(SqliteCommands.UpdateCompany, item.Name, item.ID.ToString());
        }

        public List<CompanyDBModel> GetCompany() 
        {
            return SqliteManager.ExecuteQuery<CompanyDBModel>(SqliteQueries.GetCompany);
        }

        public void DeleteCompany(CompanyDBModel item) 
        {
            SqliteManager.ExecuteCommand(SqliteCommands.DeleteCompany, item.ID.ToString());
        }

        public void InsertJobDescriptionCompany(JobDescriptionDBModel jobDescription, CompanyDBModel company) 
        {
            // The link is stored by ID, so both items must already carry the IDs of saved rows.
            SqliteManager.ExecuteCommand(SqliteCommands.InsertJobDescriptionCompany, jobDescription.ID.ToString(), company.ID.ToString());
        }

        public List<JobDescriptionCompanyDBModel> GetJobDescriptionCompany(CompanyDBModel company) 
        {
            List<JobDescriptionCompanyDBModel> jdcList = SqliteManager.ExecuteQuery<JobDescriptionCompanyDBModel>(SqliteQueries.GetJobDescriptionCompany);

            // Every link is loaded and then filtered by the company's ID, so each link's Company
            // must be set for this comparison.
            return jdcList.Where(jdc => jdc.Company.ID == company.ID).ToList();
        }

        public void DeleteJobDescriptionCompany(JobDescriptionCompanyDBModel item) 
        {
            SqliteManager.ExecuteCommand(SqliteCommands.DeleteJobDescriptionCompany, item.ID.ToString());
        }
    }
}
