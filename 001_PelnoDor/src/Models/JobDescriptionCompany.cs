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

        //Sono lo stesso elemento quando hanno lo stesso ID: le selezioni restano valide quando le liste vengono rilette dal database
        public override bool Equals(object obj)
        {
            return obj is JobDescriptionCompany other && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID;
        }
    }
}
