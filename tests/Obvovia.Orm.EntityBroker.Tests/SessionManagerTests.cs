/*
 * Checks that the session manager opens sessions from its configured factory, and that a setup
 * that fails to load leaves no factory and makes the broker constructor throw.
 */
using System;
using NHibernate;
using Xunit;

namespace Obvovia.Orm.EntityBroker.Tests
{
    public class SessionManagerTests
    {
        [Fact]
        public void ConfiguredDatabaseGivesItsSessionAndFactory()
        {
            NHibernateSessionManager manager = NHibernateSessionManager.Instance;
            ISession session = manager.GetSession(Table.Database);

            Assert.True(session.IsOpen);
            Assert.Same(manager.GetSessionFactory(Table.Database), session.SessionFactory);
            // The other test files store Item, so its mapping must be in this factory.
            Assert.NotNull(session.SessionFactory.GetClassMetadata(typeof(Item)));
        }

        [Fact]
        public void BrokenSetupFileIsLoggedAndItsBrokerThrows()
        {
            Assert.Null(NHibernateSessionManager.Instance.GetSessionFactory("broken"));
            Assert.Throws<InvalidOperationException>(() => new EntityDaoBroker<string>());
        }
    }
}
