/*
 * Plain job description model, filled from its database row by copying the ID, name and
 * description; the empty constructor leaves every field at its default.
 */
using PelnoDor.DAL.DbModels;

namespace PelnoDor.Models
{
    public class JobDescription
    {
        public JobDescription()
        {
        }

        public JobDescription(JobDescriptionDBModel jobDescription)
        {
            ID = jobDescription.ID;
            Name = jobDescription.Name;
            Description = jobDescription.Description;
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
