// Stand-in for the maker's platform (VALRELIO.Runtime): the entity service of the ORM.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Runtime.Biz.Service
{
    public interface IEntityService<T> : IStronglyTypedService where T : AbstractEntity
    {
        long InsertEntity(T entity);
        void UpdateEntity(T entity);
        void SaveChanges(T entity);
        int DeleteEntity(long id);
        int BatchDelete(long[] ids);
        T GetDetail(long id);
        T GetEntity(long id);
        T GetEntity(KeyCriteria<long> key);
        T GetEntityWithLob(long ID, params string[] propertyNames);
        IList<T> GetList();
        IList<T> GetEntityList(Criteria criteria);
        int GetEntityListCount(Criteria criteria);
        IPagedList<T> GetPagedEntityList(Criteria criteria, int pageSize, int pageIndex, bool needCount);
    }

    /// <summary>
    /// The plain entity service over the in-memory store. Reads give copies; a missing key
    /// gives null.
    /// </summary>
    public class EntityService<T> : IEntityService<T>, IQueryService, IQueryEntityService where T : AbstractEntity
    {
        public virtual long InsertEntity(T entity)
        {
            return EntityStore.Insert(entity);
        }

        public virtual void UpdateEntity(T entity)
        {
            if (!EntityStore.Update(entity))
            {
                throw new KeyNotFoundException(string.Format("{0} {1} does not exist", typeof(T).Name, EntityStore.KeyOf(entity)));
            }
        }

        /// <summary>
        /// Inserts an entity without a key, else updates it.
        /// </summary>
        public virtual void SaveChanges(T entity)
        {
            if (Convert.ToInt64(EntityStore.KeyOf(entity)) == 0) InsertEntity(entity);
            else UpdateEntity(entity);
        }

        public virtual int DeleteEntity(long id)
        {
            return EntityStore.Delete(typeof(T), id) ? 1 : 0;
        }

        public virtual int BatchDelete(long[] ids)
        {
            return ids.Sum(id => DeleteEntity(id));
        }

        public virtual T GetDetail(long id)
        {
            return GetEntity(id);
        }

        public virtual T GetEntity(long id)
        {
            return (T)EntityStore.Get(typeof(T), id);
        }

        public T GetEntity(KeyCriteria<long> key)
        {
            return GetEntity(key.Key);
        }

        public T GetEntityWithLob(long ID, params string[] propertyNames)
        {
            return GetEntity(ID);
        }

        public IList<T> GetList()
        {
            return EntityStore.All(typeof(T)).Cast<T>().ToList();
        }

        public IList<T> GetEntityList(Criteria criteria)
        {
            return GetList().Where(criteria.Match).ToList();
        }

        public int GetEntityListCount(Criteria criteria)
        {
            return GetList().Count(criteria.Match);
        }

        public IPagedList<T> GetPagedEntityList(Criteria criteria, int pageSize, int pageIndex, bool needCount)
        {
            return new PagedList<T>(GetEntityList(criteria), pageSize, pageIndex);
        }

        IList IQueryService.GetEntityList(Criteria criteria)
        {
            return (IList)GetEntityList(criteria);
        }

        IPagedList IQueryEntityService.GetPagedEntityList(Criteria criteria, int pageSize, int pageIndex, bool needCount)
        {
            return GetPagedEntityList(criteria, pageSize, pageIndex, needCount);
        }
    }
}
