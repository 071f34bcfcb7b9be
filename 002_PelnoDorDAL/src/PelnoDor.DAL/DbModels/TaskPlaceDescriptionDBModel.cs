/*
 * Holds a task place description's ID, name and module; MapObj does nothing.
 */
namespace PelnoDor.DAL.DbModels
{
    public class TaskPlaceDescriptionDBModel : IDBModel
    {
        public int ID;
        public string Name;
        public string Module;

        public void MapObj()
        {
        }
    }
}
