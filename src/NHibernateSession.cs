/*
 * Wraps one NHibernate settings entry: the constructor builds a session factory from the entry's
 * setup file and mapping assemblies, and CurrentSession hands out sessions from it in one of three
 * modes. With request caching enabled and an HttpContext present, one session per request lives in
 * HttpContext.Items; OpenSession fills that slot early and CloseSession closes and removes it.
 * Otherwise it returns either one shared session built lazily under a lock, or a new session on
 * every call. Errors while building the factory or opening a session are logged, not thrown, so
 * CurrentFactory and CurrentSession can return null.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

using NHibernate;
using NHibernate.Cfg;
using Obvovia.Config;
using Obvovia.Log;
using Obvovia.Orm.EntityBroker.Config;
using Configuration = NHibernate.Cfg.Configuration;
using System.Web;

namespace Obvovia.Orm.EntityBroker
{
    sealed internal class NHibernateSession
    {
        #region private value
        private ISessionFactory _factory = null;
        private ISession _session = null;
        private LogHelper _logger = null;

        private bool _httpModuleEnable = false;
        private bool _useSingletonSession = false;
        private NHibernateData _nhibernateData = null;
        /// <summary>
        /// The constructor appends the entry name, so the entry "main" uses the key
        /// "NHibernateSession_main"; with no entry the bare prefix is used.
        /// </summary>
        private string _nhibernateSessionKey = "NHibernateSession_";
        /// <summary>
        /// Guards the lazy creation of the shared session in singleton mode.
        /// </summary>
        private readonly object _syncSession = null;
        #endregion

        #region construct
        public NHibernateSession(bool useSingletonSession, bool httpModuleEnable, NHibernateData nhibernateData)
        {
            _useSingletonSession = useSingletonSession;
            _httpModuleEnable = httpModuleEnable;

            if (nhibernateData != null)
            {
                _nhibernateData = nhibernateData;
                _nhibernateSessionKey += _nhibernateData.Name;
            }

            _syncSession = new object();
            _logger = new LogHelper(this.GetType());
            // Runs last because CreateSessionFactory reads _nhibernateData and _logger, which are
            // set above.
            _factory = CreateSessionFactory();
        }
        #endregion

        #region private method
        private ISessionFactory CreateSessionFactory()
        {
            // With no entry or no mapping assemblies the result is null, and every later
            // CreateSession call logs an error.
            if (_nhibernateData == null || _nhibernateData.Mappings.Count == 0)
            {
                _logger.Log(new InvalidOperationException("NHibernateSettings section is error."));
                return null;
            }

            Configuration cfg = null;
            try
            {
                // If Configure throws, the exception is caught, cfg stays null, and the null check
                // below reports it.
                cfg = new Configuration().Configure(_nhibernateData.SetupFile);
            }
            catch (Exception ex)
            {
                _logger.Log(ex);
            }
            if (cfg == null)
            {
                _logger.Log(new InvalidOperationException("NHibernate config file is not exist or error."));
                return null;
            }

            ISessionFactory factory = null;
            try
            {
                // Every assembly must be added before BuildSessionFactory; if one AddAssembly
                // throws, the rest are skipped and the factory stays null.
                foreach (MappingData itemData in _nhibernateData.Mappings)
                {
                    cfg.AddAssembly(itemData.Assembly);
                }
                factory = cfg.BuildSessionFactory();
            }
            catch (Exception ex)
            {
                _logger.Log(ex);
            }

            return factory;
        }

        /// <summary>
        /// Returns null when there is no factory or when OpenSession throws.
        /// </summary>
        private ISession CreateSession()
        {
            ISession session = null;
            if (_factory == null)
            {
                _logger.Log(new InvalidOperationException("Create SessionFactory error."));
            }
            else
            {
                try
                {
                    session = _factory.OpenSession();
                }
                catch (Exception ex)
                {
                    _logger.Log(ex);
                }
            }
            return session;
        }

        private ISession GetSession()
        {
            if (_httpModuleEnable && HttpContext.Current != null)
            {
                HttpContext currContext = HttpContext.Current;
                ISession currSession = currContext.Items[_nhibernateSessionKey] as ISession;
                if (currSession == null)
                {
                    currSession = CreateSession();
                    // A failed session is not cached, so the next call within the same request
                    // tries again.
                    if (currSession != null)
                        currContext.Items[_nhibernateSessionKey] = currSession;
                }
                return currSession;
            }
            else
            {
                if (_useSingletonSession)
                {
                    // Double-checked: the outer test avoids locking once a session exists, and the
                    // inner test stops two threads from both creating one; a null result leaves
                    // the field empty for a later retry.
                    if (_session == null)
                    {
                        lock (_syncSession)
                        {
                            if (_session == null)
                                _session = CreateSession();
                        }
                    }
                    return _session;
                }
                else
                {
                    // Each call yields a separate session, and the caller has to close it.
                    return CreateSession();
                }
            }
        }
        #endregion

        #region public method
        public void OpenSession()
        {
            // Only the request-scoped mode does anything here; the returned session is discarded,
            // and the call just fills the Items slot.
            if (_httpModuleEnable && HttpContext.Current != null)
                GetSession();
        }

        public void CloseSession()
        {
            if (_httpModuleEnable && HttpContext.Current != null)
            {
                if (HttpContext.Current.Items.Contains(_nhibernateSessionKey))
                {
                    // A slot that holds no session is still removed below, so the key never
                    // carries over into later use of the context.
                    ISession currSession = HttpContext.Current.Items[_nhibernateSessionKey] as ISession;
                    if (currSession != null)
                        currSession.Close();
                    HttpContext.Current.Items.Remove(_nhibernateSessionKey);
                }
            }
        }
        #endregion

        #region property
        public ISessionFactory CurrentFactory
        {
            get { return _factory; }
        }

        /// <summary>
        /// Outside the two caching modes, every read opens a new session, so reading it twice gives
        /// two sessions.
        /// </summary>
        public ISession CurrentSession
        {
            get { return GetSession(); }
        }
        #endregion
    }
}
