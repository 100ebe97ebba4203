/*
 * Generic data access contract: find an entity by id or by predicate, list all entities, add or
 * remove one, and Save; the IQueryable results let callers compose further queries.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Zenvovan.Toolkit.MVC
{
    public interface IRepository<TEntity, TIdType> where TEntity : class
    {
        TEntity Find(TIdType id);
        IQueryable<TEntity> Find(Expression<Func<TEntity, bool>> where);
        IQueryable<TEntity> FindAll();
        void Add(TEntity entity);
        void Remove(TEntity entity);
        void Save();
    }
}
