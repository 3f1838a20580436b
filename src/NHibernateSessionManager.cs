/*
 * Keeps one NHibernateSession wrapper for each configured entry, keyed by entry name, and builds
 * them all once, when Instance is first read. OpenSession and CloseSession act on every wrapper,
 * but only when the HTTP module setting is on and a web request is in progress, so calls outside a
 * request do nothing. GetSession and GetSessionFactory look up a wrapper by entry name and return
 * null for an unknown name. Brokers take their ISession from GetSession during their own
 * construction.
 */
using System.Collections.Generic;
using NHibernate;
using NHibernate.Cfg;
using Obvovia.Log;
using Obvovia.Pattern;
using Obvovia.Orm.EntityBroker.Config;
using System.Web;

namespace Obvovia.Orm.EntityBroker
{
    public sealed class NHibernateSessionManager
    {
        #region private value
        private Dictionary<string, NHibernateSession> _nhibernateSessionDict = null;
        private NHibernateProfile _profile = null;
        #endregion

        #region construct
        private NHibernateSessionManager()
        {
            _profile = SingletonProvider<NHibernateProfile>.Instance;
            CreateNHibernateSession();
        }

        #region Nested class for single instance
        /// <summary>
        /// The explicit static constructor stops Nested from being marked beforefieldinit. The
        /// manager is therefore created lazily on the first read of Instance, and the runtime's
        /// type initializer makes that creation run only once across threads.
        /// </summary>
        private class Nested
        {
            static Nested() { }
            internal static readonly NHibernateSessionManager sessionManager
                = new NHibernateSessionManager();
        }
        #endregion
        #endregion

        #region private method
        private void CreateNHibernateSession()
        {
            _nhibernateSessionDict = new Dictionary<string, NHibernateSession>();
            foreach (NHibernateData itemData in _profile.NHibernates)
            {
                // Every wrapper gets the same singleton and HTTP module flags, plus its own
                // entry's data.
                NHibernateSession session = new NHibernateSession(_profile.UseSingletonSession, _profile.HttpModuleEnable, itemData);

                // A duplicate entry name makes Add throw, which fails the singleton's type
                // initializer.
                _nhibernateSessionDict.Add(itemData.Name, session);
            }
        }
        #endregion

        #region public method
        public void OpenSession()
        {
            if (_profile.HttpModuleEnable && HttpContext.Current != null)
            {
                foreach (KeyValuePair<string, NHibernateSession> pair in _nhibernateSessionDict)
                {
                    pair.Value.OpenSession();
                }
            }
        }

        public void CloseSession()
        {
            if (_profile.HttpModuleEnable && HttpContext.Current != null)
            {
                foreach (KeyValuePair<string, NHibernateSession> pair in _nhibernateSessionDict)
                {
                    pair.Value.CloseSession();
                }
            }
        }
        #endregion

        #region property
        public static NHibernateSessionManager Instance
        {
            get { return Nested.sessionManager; }
        }

        public ISession GetSession(string name)
        {
            NHibernateSession session = null;
            // TryGetValue leaves session null for an unknown name, so the method returns null
            // rather than throwing.
            _nhibernateSessionDict.TryGetValue(name, out session);

            return session == null ? null : session.CurrentSession;
        }

        public ISessionFactory GetSessionFactory(string name)
        {
            NHibernateSession session = null;
            _nhibernateSessionDict.TryGetValue(name, out session);

            // Gives the factory behind the named entry, or null for an unknown name.
            return session == null ? null : session.CurrentFactory;
        }
        #endregion
    }
}
