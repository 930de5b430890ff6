/*
 * Contract for querying entities and for inserting, deleting and updating them.
 */
using System.Linq;

namespace Torravan.Data.Repository
{
    public interface IRepository<T>
    {
        IQueryable<T> GetEntities();

        void Insert(T entity);

        void Delete(T entity);

        void Update(T entity);
    }
}
