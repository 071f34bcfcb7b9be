using PelnoDor.DAL.DbModels;

namespace PelnoDor.Models
{
    public class JobDescriptionCompany
    {
        public JobDescriptionCompany(JobDescriptionCompanyDBModel jobDescriptionCompany)
        {
            ID = jobDescriptionCompany.ID;
            Company = new Company(jobDescriptionCompany.Company);
            JobDescription = new JobDescription(jobDescriptionCompany.JobDescription);
        }

        public int ID { get; set; }

        public Company Company { get; set; }

        public JobDescription JobDescription { get; set; }
    }
}
