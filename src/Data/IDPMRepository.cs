using System.Linq;

namespace AjaxLoadedGridEditing.Data
{
    /// <summary>
    ///  interface for Data Persistence Manipulation  Repositories
    /// </summary>
    public interface IDPMRepository<T> where T : class
    {
        /// <summary>
        /// The returned query can be composed further before it runs.
        /// </summary>
        IQueryable<T> All();
        int Insert(T toInsert);
        int Update(T toUpdate);
        int Delete(T toDelete);
        T FindById(int id);

    }
}
