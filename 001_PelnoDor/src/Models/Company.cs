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

        //Sono lo stesso elemento quando hanno lo stesso ID: le selezioni restano valide quando le liste vengono rilette dal database
        public override bool Equals(object obj)
        {
            return obj is Company other && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID;
        }
    }
}
