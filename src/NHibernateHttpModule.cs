/*
 * Hooks the application's request events so that NHibernateSessionManager.Instance.OpenSession
 * runs as each request begins and CloseSession runs as it ends.
 */
using System;
using Obvovia.Log;
using Obvovia.Pattern;
using System.Web;

namespace Obvovia.Orm.EntityBroker
{
    public class NHibernateHttpModule : IHttpModule
    {
        /// <summary>
        /// Nothing to release, because the handlers keep no state.
        /// </summary>
        public void Dispose() { }

        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(Context_BeginRequest);
            context.EndRequest += new EventHandler(Context_EndRequest);
        }

        private void Context_BeginRequest(object sender, EventArgs e)
        {
            NHibernateSessionManager.Instance.OpenSession();
        }

        private void Context_EndRequest(object sender, EventArgs e)
        {
            NHibernateSessionManager.Instance.CloseSession();
        }
    }
}
