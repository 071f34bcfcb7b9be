/*
 * Links a company to a job description, carrying both IDs and names as flat fields; MapObj copies
 * them into new nested company and job description objects.
 */
namespace PelnoDor.DAL.DbModels
{
    public class JobDescriptionCompanyDBModel : IDBModel
    {
        public int ID;
        public int CompanyID;
        public int JobDescriptionID;
        public string CompanyName;
        public string JobDescriptionName;
        public string JobDescriptionDescription;
        public CompanyDBModel Company;
        public JobDescriptionDBModel JobDescription;

        /// <summary>
        /// Company and JobDescription stay null until this runs, and each call replaces them with
        /// new objects.
        /// </summary>
        public void MapObj()
        {
            Company = new CompanyDBModel
            {
                ID = CompanyID,
                Name = CompanyName,
            };
            JobDescription = new JobDescriptionDBModel
            {
                ID = JobDescriptionID,
                Name = JobDescriptionName,
                Description = JobDescriptionDescription,
            };
        }
    }
}
