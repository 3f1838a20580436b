/*
 * Gives callers a generic data access object for entity type T and forwards every create, save,
 * update, delete and query call to one NHibernateBroker<T>, which is made in the constructor.
 * Overloads without doFlush pass true, so by default each write is flushed at once. Passing false
 * leaves changes pending until Flush is called. DeleteAll builds an HQL delete query from the
 * entity's short class name. The list overloads pass the whole list to the broker, which runs the
 * items under one transaction scope.
 */
using System;
using NHibernate;
using NHibernate.Criterion;
using Obvovia.Orm.EntityBroker;
using System.Collections;
using System.Collections.Generic;

namespace Obvovia.Orm.EntityBroker
{
    public class EntityDaoBroker<T> where T : class
    {
        /// <summary>
        /// Made once per object. Its constructor resolves the session from T's assembly, so
        /// creating this object needs that assembly to be listed in the configuration.
        /// </summary>
        private NHibernateBroker<T> _broker = null;

        public EntityDaoBroker()
        {
            _broker = new NHibernateBroker<T>();
        }

        #region public value
        /// <summary>
        /// Exposes the underlying broker for calls this class does not wrap, such as saving a whole
        /// list with SaveOrUpdate.
        /// </summary>
        public NHibernateBroker<T> Broker
        {
            get { return _broker; }
        }
        #endregion

        #region Create
        /// <summary>
        /// create a new entity
        /// </summary>
        /// <param name="instance">entity</param>
        public virtual void Create(T instance)
        {
            this.Create(instance, true);
        }

        /// <summary>
        /// create a new entity
        /// </summary>
        /// <param name="instance">entity</param>
        /// <param name="doFlush">do flush</param>
        public virtual void Create(T instance, bool doFlush)
        {
                        _broker.Create(instance, doFlush);
        }


        public virtual void Create(IList<T> items)
        {
            Create(items, true);
        }

        public virtual void Create(IList<T> items, bool doFlush)
        {
                        _broker.Create(items, doFlush);
        }
        #endregion

        #region Save
        /// <summary>
        /// save or update an entity
        /// </summary>
        /// <param name="instance">entity</param>
        public virtual void Save(T instance)
        {
            Save(instance, true);
        }

        /// <summary>
        /// save or update an entity
        /// </summary>
        /// <param name="instance">entity</param>
        /// <param name="doFlush">do flush</param>
        public virtual void Save(T instance, bool doFlush)
        {
                        _broker.Save(instance, doFlush);
        }
        #endregion

        #region Update
        /// <summary>
        /// update
        /// </summary>
        public virtual void Update(T instance)
        {
            Update(instance, true);
        }

        /// <summary>
        /// update
        /// </summary>
        public virtual void Update(T instance, bool doFlush)
        {
                        _broker.Update(instance, doFlush);
        }

        public virtual void Update(IList<T> items)
        {
            Update(items, true);
        }

        public virtual void Update(IList<T> items, bool doFlush)
        {
                        _broker.Update(items, doFlush);
        }
        #endregion

        #region Delete
        /// <summary>
        /// delete
        /// </summary>
        public virtual void Delete(T instance)
        {
            Delete(instance, true);
        }

        /// <summary>
        /// delete
        /// </summary>
        public virtual void Delete(T instance, bool doFlush)
        {
                        _broker.Delete(instance, doFlush);
        }

        public virtual void Delete(IList<T> items)
        {
            Delete(items, true);
        }

        public virtual void Delete(IList<T> items, bool doFlush)
        {
                        _broker.Delete(items, doFlush);
        }

        public virtual void DeleteAll()
        {
            DeleteAll(true);
        }

        public virtual void DeleteAll(bool doFlush)
        {
            // HQL uses the unqualified class name. For T = Customer this gives "from Customer", so
            // the entity must be mapped under that short name.
            _broker.Delete(String.Format("from {0}", typeof(T).Name), doFlush);
        }

        public virtual void DeleteAll(string where)
        {
            DeleteAll(where, true);
        }

        public virtual void DeleteAll(string where, bool doFlush)
        {
            // The where text is inserted verbatim. For example, where = "Age > 30" gives "from
            // Customer where Age > 30", so the caller supplies valid HQL with any values already
            // written in.
            _broker.Delete(String.Format("from {0} where {1}", typeof(T).Name, where), doFlush);
        }
        #endregion

        #region Other
        /// <summary>
        /// Sends pending changes from writes made with doFlush = false to the database.
        /// </summary>
        public virtual void Flush()
        {
                        _broker.FlushData();
        }
        #endregion

        #region Find
        /// <summary>
        /// find by PK
        /// </summary>
        public virtual T Find(object id)
        {
            return _broker.Find(id);
        }

        /// <summary>
        /// Returns the first entity whose named properties equal the given values, or null when
        /// none match.
        /// </summary>
        public virtual T Find(params ParamInfo[] properties)
        {
            return _broker.Find(properties);
        }

        /// <summary>
        /// The query must yield at most one row. Zero rows gives null.
        /// </summary>
        public virtual T FindByQuery(string query)
        {
            return _broker.FindByQuery(query);
        }
        #endregion

        #region FindAll
        public virtual IList<T> FindAll()
        {
            return _broker.FindAll();
        }

        public virtual IList<T> FindAll(params ICriterion[] criterias)
        {
            // A null orders array means the results come back in no defined order.
            return FindAll(null, criterias);
        }

        public virtual IList<T> FindAll(Order[] orders, params ICriterion[] criterias)
        {
            return _broker.FindAll(orders, criterias);
        }

        public virtual IList<T> FindAll(int firstResult, int maxresults, Order[] orders, params ICriterion[] criterias)
        {
            // A firstResult below zero, or a maxresults of zero or less, turns that part of paging
            // off in the broker.
            return _broker.FindAll(firstResult, maxresults, orders, criterias);
        }

        public virtual IList<T> FindAll(params ParamInfo[] properties)
        {
            return _broker.FindAll(properties);
        }

        public virtual IList<T> FindAll(string query)
        {
            return _broker.FindAll(query);
        }

        /// <summary>
        /// Returns an untyped list, for HQL whose rows are not instances of T, such as scalar
        /// selects.
        /// </summary>
        public virtual IList FindList(string query)
        {
            return _broker.FindList(query);
        }
        #endregion

        #region FindFirst
        public virtual T FindFirst(params ICriterion[] criterias)
        {
            // Orders are null, so which matching entity counts as first is left to the database.
            return FindFirst(null, criterias);
        }

        public virtual T FindFirst(Order[] orders, params ICriterion[] criterias)
        {
            return _broker.FindFirst(orders, criterias);
        }
        #endregion
    }
}
