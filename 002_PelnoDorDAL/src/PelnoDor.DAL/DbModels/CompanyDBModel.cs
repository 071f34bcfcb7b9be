/*
 * Holds a company's ID and name; MapObj has nothing to build.
 */
namespace PelnoDor.DAL.DbModels
{
    public class CompanyDBModel : IDBModel
    {
        public int ID;
        public string Name;

        public void MapObj()
        {
        }
    }
}
