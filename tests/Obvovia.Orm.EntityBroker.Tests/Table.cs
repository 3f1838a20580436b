/*
 * Lets tests clear and inspect the item table with raw SQL, apart from the broker, and turns off
 * parallel runs so tests sharing the table don't interfere.
 */
using NHibernate;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obvovia.Orm.EntityBroker.Tests
{
    /// <summary>
    /// reads and clears the item table through a session of its own
    /// </summary>
    internal static class Table
    {
        /// <summary>
        /// Name passed to the session manager to pick the test database's factory.
        /// </summary>
        public const string Database = "entitybroker";

        public static void Clear()
        {
            using (ISession session = Open())
                session.CreateSQLQuery("delete from item").ExecuteUpdate();
        }

        public static string Rows()
        {
            // Rows come as name:amount, sorted by name and joined by commas; an empty table gives
            // an empty string.
            using (ISession session = Open())
                return string.Join(",", session.CreateSQLQuery("select name || ':' || amount from item order by name").List<string>());
        }

        private static ISession Open()
        {
            return NHibernateSessionManager.Instance.GetSessionFactory(Database).OpenSession();
        }
    }
}
