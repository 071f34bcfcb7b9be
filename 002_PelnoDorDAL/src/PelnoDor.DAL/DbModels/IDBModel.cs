/*
 * Declares MapObj, which the join model uses to build nested objects from its flat fields.
 */
namespace PelnoDor.DAL.DbModels
{
    internal interface IDBModel
    {
        void MapObj();
    }
}
