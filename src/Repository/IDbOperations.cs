using System.Collections.Generic;

namespace Torravan.Data.Repository
{
    /// <summary>
    /// Record operations where reads come back as a filled list rather than a query.
    /// </summary>
    public interface IDbOperations<T>
    {

        /// <summary>
        /// New record creation
        /// </summary>
        void Insert(T obj);

        /// <summary>
        /// Updating the existing record
        /// </summary>
        void Update(T obj);

        /// <summary>
        /// Deletion of existing record
        /// </summary>
        void Delete(T obj);

        /// <summary>
        /// Records data retrivel
        /// </summary>
        List<T> GetData();
    }
}
