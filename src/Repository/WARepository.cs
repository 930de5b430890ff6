/*
 * Runs each repository operation under a supplied Windows identity, impersonating it for the
 * length of the call so that database access uses that account. Writes call SaveChanges inside the
 * same scope, one save per call. This class has no Dispose and never releases the context, so that
 * is left to whoever created it.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Security.Principal;

namespace Torravan.Data.Repository
{
    public class WARepository<T> : IRepository<T> where T : class
    {
        private WindowsIdentity _windowsIdentity;
        protected readonly DbContext _dbContext;
        protected readonly DbSet<T> _dbSet;
        public WARepository(DbContext context, WindowsIdentity identityContext)
        {
            try
            {
                _dbContext = context;
                _dbSet = _dbContext.Set<T>();
                _windowsIdentity = identityContext;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Reads the whole set here, under the given account, untracked; callers refine it in memory.
        /// </summary>
        public IQueryable<T> GetEntities()
        {
            using (_windowsIdentity.Impersonate())
            {
                // ToList runs the query inside the impersonation scope; a deferred query would run
                // later, under the caller's own account.
                return _dbSet.AsNoTracking().ToList().AsQueryable();
            }
        }

        public virtual T GetById(object id)
        {
            using (_windowsIdentity.Impersonate())
            {
                // Find can return an entity the context already tracks without querying the
                // database.
                return _dbSet.Find(id);
            }
        }

        public void Insert(T entity)
        {
            using (_windowsIdentity.Impersonate())
            {
                _dbSet.Add(entity);
                _dbContext.SaveChanges();
            }
        }

        public virtual void Delete(object id)
        {
            using (_windowsIdentity.Impersonate())
            {
                T existing = _dbSet.Find(id);
                if (existing != null)
                {
                    // Delete(T) impersonates again, nested inside this scope.
                    Delete(existing);
                }
            }
        }

        public void Delete(T entity)
        {
            using (_windowsIdentity.Impersonate())
            {
                if (_dbContext.Entry(entity).State == EntityState.Detached)
                {
                    _dbSet.Attach(entity);
                }
                _dbSet.Remove(entity);
                _dbContext.SaveChanges();
            }
        }

        public void Update(T entity)
        {
            using (_windowsIdentity.Impersonate())
            {
                var dbEntityEntry = _dbContext.Entry(entity);
                _dbSet.Attach(entity);
                // Untracked entities from GetEntities can be passed here; Attach starts tracking
                // them, and Modified makes every column be written.
                dbEntityEntry.State = EntityState.Modified;
                _dbContext.SaveChanges();
            }
        }
    }
}
