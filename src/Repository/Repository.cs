/*
 * Wraps a DbSet of a supplied DbContext; each insert, delete and update calls SaveChanges at once,
 * so no change waits for a later call.
 */
using System;
using System.Data.Entity;
using System.Linq;
namespace Torravan.Data.Repository
{
    public class Repository<T> : IRepository<T>, IDisposable where T : class
    {
        protected readonly DbContext _dbContext;
        protected readonly DbSet<T> _dbSet;
        public Repository(DbContext context)
        {
            try
            {
                _dbContext = context;
                _dbSet = _dbContext.Set<T>();
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        public IQueryable<T> GetEntities()
        {
            // Returns a deferred query; it runs against the database only when enumerated, so the
            // context must still be alive then.
            return _dbSet.AsQueryable();
        }

        public virtual T GetById(object id)
        {
            return _dbSet.Find(id);
        }

        public void Insert(T entity)
        {
            _dbSet.Add(entity);
            _dbContext.SaveChanges();
        }

        public virtual void Delete(object id)
        {
            T existing = _dbSet.Find(id);
            if (existing != null)
            {
                Delete(existing);
            }
        }

        public void Delete(T entity)
        {
            // Remove needs a tracked entity, so a detached one is attached first.
            if (_dbContext.Entry(entity).State == EntityState.Detached)
            {
                _dbSet.Attach(entity);
            }
            _dbSet.Remove(entity);
            _dbContext.SaveChanges();
        }

        public void Update(T entity)
        {
            var dbEntityEntry = _dbContext.Entry(entity);
            // Attaching and then marking the entity Modified makes SaveChanges write every column,
            // not only the changed ones.
            _dbSet.Attach(entity);
            dbEntityEntry.State = EntityState.Modified;
            _dbContext.SaveChanges();
        }

        public void Dispose()
        {
            // Disposes the context passed to the constructor, which ends it for any other holder
            // too.
            _dbContext?.Dispose();
        }
    }
}
