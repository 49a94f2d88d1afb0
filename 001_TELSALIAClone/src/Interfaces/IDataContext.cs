/*
 * Lookup contract: entity keys, objects by key or by type and long ID, languages, and Load.
 */
namespace TELSALIA.Clone.Interfaces
{
    public interface IDataContext
    {
        object GetKey(object entity);
        object GetLanguage(long id);
        object GetObjectByKey(object key);
        object GetObjectByID(System.Type entityType, long id);
        object Load(object obj, IDataContext source);
    }
}
