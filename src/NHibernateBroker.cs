/*
 * Carries out NHibernate persistence for entity type T against the session configured for T's
 * assembly. The constructor asks the singleton profile which entry owns that assembly, then takes
 * that entry's session from NHibernateSessionManager. Every write goes through SessionAction,
 * which runs one session call inside a TransactionScope and can flush afterward. List writes wrap
 * those calls in an outer scope and flush once. Reads build criteria or HQL queries. Every
 * exception is handed to _logger.Log with true, and when that call returns, reads give back null.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using Obvovia.Log;
using Obvovia.Orm.EntityBroker;
using System.Transactions;

namespace Obvovia.Orm.EntityBroker
{
    public class NHibernateBroker<T> where T : class
    {
        /// <summary>
        /// Taken once in the constructor and used by every operation. It is never looked up again.
        /// </summary>
        private ISession _session = null;
        private LogHelper _logger = null;
        /// <summary>
        /// Configuration entry name. If assembly Shop.Model is listed under entry main, this is
        /// main.
        /// </summary>
        private string _dbName = string.Empty;

        public NHibernateBroker()
        {
            _logger = new LogHelper(this.GetType());

            Config.NHibernateProfile profile = Pattern.SingletonProvider<Config.NHibernateProfile>.Instance;
            // Uses the assembly's simple name, without version or culture. GetNameFromAssembly
            // throws if no entry lists it.
            _dbName = profile.GetNameFromAssembly(typeof(T).Assembly.GetName().Name);

            _session = NHibernateSessionManager.Instance.GetSession(_dbName);
            // A missing session is only reported to the logger here. Nothing later checks _session
            // for null.
            if (_session == null)
                _logger.Log(new InvalidOperationException("Cann't get session from NHibernateSessionManager"), true);
        }

        #region private method
        /// <summary>
        /// Writes pending session changes to the database. Exceptions go to the logger instead of
        /// straight to the caller.
        /// </summary>
        private void SessionFlush()
        {
            try
            {
                _session.Flush();
            }
            catch (Exception ex)
            {
                _logger.Log(ex, true);
            }
        }

        /// <summary>
        /// Chooses which ISession call SessionAction makes.
        /// </summary>
        private enum SessionActionType : int
        {
            SAVE = 0,
            SAVEORUPDATE,
            UPDATE,
            DELETE,
            DELETEQUERY,
        };

        private void SessionAction(SessionActionType actionType, T entity, bool doFlush)
        {
            // Supplies an empty query, which the entity actions ignore.
            SessionAction(actionType, entity, string.Empty, doFlush);
        }

        private void SessionAction(SessionActionType actionType, string query, bool doFlush)
        {
            // Supplies a null entity, which the query delete ignores.
            SessionAction(actionType, null, query, doFlush);
        }

        /// <summary>
        /// The new TransactionScope joins any ambient transaction or starts one. The flush runs
        /// inside the scope and before Complete, so the statements for this operation are sent
        /// while the transaction is still open.
        /// </summary>
        private void SessionAction(SessionActionType actionType, T entity, string query, bool doFlush)
        {
            using (TransactionScope tranScope = new TransactionScope())
            {
                try
                {
                    switch (actionType)
                    {
                        case SessionActionType.SAVE:
                            _session.Save(entity);
                            break;
                        case SessionActionType.SAVEORUPDATE:
                            _session.SaveOrUpdate(entity);
                            break;
                        case SessionActionType.UPDATE:
                            _session.Update(entity);
                            break;
                        case SessionActionType.DELETE:
                            _session.Delete(entity);
                            break;
                        case SessionActionType.DELETEQUERY:
                            // ISession.Delete(string) loads every object the HQL query returns and
                            // deletes each one.
                            _session.Delete(query);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Log(ex, true);
                }

                // The flush and Complete run even after an operation has thrown, once the logger
                // returns, so the scope still votes to commit.
                if (doFlush)
                    SessionFlush();
                tranScope.Complete();
            }
        }

        /// <summary>
        /// A null or empty list does nothing, not even a flush. Each item's inner scope joins this
        /// outer one, so all items commit together. Inner calls pass doFlush false, so one flush at
        /// the end sends the SQL for every item.
        /// </summary>
        private void CollectionSessionAction(SessionActionType actionType, IList<T> items, bool doFlush)
        {
            if (items != null && items.Count > 0)
            {
                using (TransactionScope tranScope = new TransactionScope())
                {
                    try
                    {
                        foreach (T entity in items)
                        {
                            SessionAction(actionType, entity, string.Empty, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(ex, true);
                    }

                    if (doFlush)
                        SessionFlush();
                    tranScope.Complete();
                }
            }
        }
        #endregion

        #region public method
        public virtual void Create(T entity, bool doFlush)
        {
            // ISession.Save inserts a new entity and assigns its identifier.
            SessionAction(SessionActionType.SAVE, entity, doFlush);
        }

        public virtual void Create(IList<T> items, bool doFlush)
        {
            CollectionSessionAction(SessionActionType.SAVE, items, doFlush);
        }

        public virtual void Save(T entity, bool doFlush)
        {
            // SaveOrUpdate inserts or updates, depending on whether NHibernate sees the entity as
            // new.
            SessionAction(SessionActionType.SAVEORUPDATE, entity, doFlush);
        }

        public virtual void Save(IList<T> items, bool doFlush)
        {
            CollectionSessionAction(SessionActionType.SAVEORUPDATE, items, doFlush);
        }

        public virtual void Update(T entity, bool doFlush)
        {
            SessionAction(SessionActionType.UPDATE, entity, doFlush);
        }

        public virtual void Update(IList<T> items, bool doFlush)
        {
            CollectionSessionAction(SessionActionType.UPDATE, items, doFlush);
        }

        public virtual void Delete(T entity, bool doFlush)
        {
            SessionAction(SessionActionType.DELETE, entity, doFlush);
        }

        public virtual void Delete(IList<T> items, bool doFlush)
        {
            CollectionSessionAction(SessionActionType.DELETE, items, doFlush);
        }

        public virtual void Delete(string query, bool doFlush)
        {
            SessionAction(SessionActionType.DELETEQUERY, query, doFlush);
        }

        public virtual void FlushData()
        {
            SessionFlush();
        }

        public virtual T Find(object id)
        {
            T instance = null;
            try
            {
                // Get returns null when no row has this id.
                instance = _session.Get<T>(id);
            }
            catch (Exception ex)
            {
                _logger.Log(ex, true);
            }
            return instance;
        }

        public virtual T Find(params ParamInfo[] properties)
        {
            T instance = null;
            // Loads every match and then keeps the first. No order is applied.
            IList<T> list = FindAll(properties);
            if (list != null && list.Count > 0)
            {
                instance = list[0];
            }
            return instance;
        }

        public virtual T FindByQuery(string query)
        {
            T instance = null;
            try
            {
                IQuery q = _session.CreateQuery(query);
                // UniqueResult returns null for no row and throws for more than one, which is then
                // logged.
                instance = (T)q.UniqueResult();
            }
            catch (Exception ex)
            {
                _logger.Log(ex, true);
            }
            return instance;
        }

        public virtual IList<T> FindAll()
        {
            IList<T> list = null;
            try
            {
                ICriteria criteria = _session.CreateCriteria(typeof(T));

                list = criteria.List<T>();
            }
            catch (Exception ex)
            {
                _logger.Log(ex, true);
            }
            return list;
        }

        public virtual IList<T> FindAll(params ICriterion[] criterias)
        {
            return FindAll(null, criterias);
        }

        public virtual IList<T> FindAll(Order[] orders, params ICriterion[] criterias)
        {
            // -1 and 0 are the values that turn paging off in the checks below.
            return FindAll(-1, 0, orders, criterias);
        }

        public virtual IList<T> FindAll(int firstResult, int maxresults, Order[] orders, params ICriterion[] criterias)
        {
            IList<T> list = null;
            try
            {
                ICriteria criteria = _session.CreateCriteria(typeof(T));
                // An empty criteria array adds no filter, so every entity of T is returned.
                foreach (ICriterion criterion in criterias)
                {
                    criteria.Add(criterion);
                }
                if (orders != null)
                {
                    foreach (Order order in orders)
                    {
                        criteria.AddOrder(order);
                    }
                }
                // With firstResult 20 and maxresults 10, rows 21 to 30 of the ordered result come
                // back. With -1 and 0, the whole result comes back.
                if (firstResult >= 0)
                    criteria.SetFirstResult(firstResult);
                if (maxresults > 0)
                    criteria.SetMaxResults(maxresults);

                list = criteria.List<T>();
            }
            catch (Exception ex)
            {
                _logger.Log(ex, true);
            }
            return list;
        }

        public virtual IList<T> FindAll(params ParamInfo[] properties)
        {
            IList<T> list = null;
            try
            {
                ICriteria criteria = _session.CreateCriteria(typeof(T));
                foreach (ParamInfo prop in properties)
                {
                    // Each pair becomes an equality on a mapped property name, and the pairs are
                    // joined with AND. For Name = "Ann" and Age = 30, both must match.
                    criteria.Add(Expression.Eq(prop.Name, prop.Value));
                }

                list = criteria.List<T>();
            }
            catch (Exception ex)
            {
                _logger.Log(ex, true);
            }
            return list;
        }

        public virtual IList<T> FindAll(string query)
        {
            IList<T> list = null;
            try
            {
                IQuery q = _session.CreateQuery(query);

                // Every row must be an instance of T, so use FindList for projections.
                list = q.List<T>();
            }
            catch (Exception ex)
            {
                _logger.Log(ex, true);
            }
            return list;
        }

        public virtual IList FindList(string query)
        {
            IList list = null;
            try
            {
                IQuery q = _session.CreateQuery(query);

                list = q.List();
            }
            catch (Exception ex)
            {
                _logger.Log(ex, true);
            }
            return list;
        }

        public virtual T FindFirst(params ICriterion[] criterias)
        {
            return FindFirst(null, criterias);
        }

        public virtual T FindFirst(Order[] orders, params ICriterion[] criterias)
        {
            // Asks the database for one row at offset 0, rather than loading every match as
            // Find(ParamInfo[]) does.
            IList<T> list = FindAll(0, 1, orders, criterias);
            T instance = null;
            if (list != null && list.Count >= 1)
                instance = list[0];

            return instance;
        }
        #endregion
    }
}
