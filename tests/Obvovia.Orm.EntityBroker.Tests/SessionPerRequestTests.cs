/*
 * Checks that within a web request with an opened session, brokers share one session kept in the
 * request's items, and that closing it closes the session and empties those items.
 */
using System.IO;
using System.Web;
using NHibernate;
using Xunit;

namespace Obvovia.Orm.EntityBroker.Tests
{
    public class SessionPerRequestTests
    {
        [Fact]
        public void BrokersOfOneRequestShareItsSessionUntilItCloses()
        {
            // stored before the request: once a context is made here, config not yet read can't be read
            Table.Clear();
            Item item = Item.Of("request", 1);
            new EntityDaoBroker<Item>().Create(item);

            // Builds a request context by hand, so the manager sees a current web request.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            try
            {
                NHibernateSessionManager manager = NHibernateSessionManager.Instance;
                manager.OpenSession();
                ISession session = manager.GetSession(Table.Database);

                // Two brokers returning the same object shows both used one session, whose
                // first-level cache served the second lookup.
                Assert.Same(new EntityDaoBroker<Item>().Find(item.Id), new EntityDaoBroker<Item>().Find(item.Id));
                Assert.Equal(1, HttpContext.Current.Items.Count);

                manager.CloseSession();
                Assert.False(session.IsOpen);
                Assert.Equal(0, HttpContext.Current.Items.Count);
            }
            finally
            {
                // Reset in finally, so a failed assertion leaves no context behind for later
                // tests.
                HttpContext.Current = null;
            }
        }
    }
}
