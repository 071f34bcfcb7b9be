/*
 * Holds a job description's ID, name and description text; MapObj does nothing.
 */
namespace PelnoDor.DAL.DbModels
{
    public class JobDescriptionDBModel : IDBModel
    {
        public int ID;
        public string Name;
        public string Description;

        public void MapObj()
        {
        }
    }
}
