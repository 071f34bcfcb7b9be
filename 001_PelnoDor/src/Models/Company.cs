using PelnoDor.DAL.DbModels;

namespace PelnoDor.Models
{
    public class Company
    {
        public Company()
        {
        }

        public Company(CompanyDBModel company)
        {
            ID = company.ID;
            Name = company.Name;
        }

        public int ID { get; set; }

        public string Name { get; set; }
    }
}
