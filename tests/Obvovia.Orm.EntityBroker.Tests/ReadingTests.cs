/*
 * Checks the broker's read methods against three stored items named a, b and c, with amounts 1, 2
 * and 3.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate.Criterion;
using Xunit;

namespace Obvovia.Orm.EntityBroker.Tests
{
    public class ReadingTests
    {
        /// <summary>
        /// Joins names with commas, so a result set compares as one string.
        /// </summary>
        private static string Names(IEnumerable<Item> items)
        {
            return string.Join(",", items.Select(item => item.Name));
        }

        [Fact]
        public void EachFindReturnsTheStoredEntitiesItAsksFor()
        {
            // Clears the table first, since all tests share one database and run one at a time.
            Table.Clear();
            List<Item> abc = new List<Item> { Item.Of("a", 1), Item.Of("b", 2), Item.Of("c", 3) };
            // The lookup by abc[0].Id below relies on Create filling in each item's Id.
            new EntityDaoBroker<Item>().Create(abc);
            EntityDaoBroker<Item> dao = new EntityDaoBroker<Item>();

            Assert.Equal("a", dao.Find(abc[0].Id).Name);
            // No row has id -1, so Find gives null rather than throwing.
            Assert.Null(dao.Find(-1));
            Assert.Equal(2, dao.Find(new ParamInfo { Name = "Name", Value = "b" }).Amount);
            Assert.Equal(3, dao.FindByQuery("from Item where Name = 'c'").Amount);

            // Results with no order in the query are sorted here, so the comparison doesn't depend
            // on row order.
            Assert.Equal("a,b,c", Names(dao.FindAll().OrderBy(item => item.Name)));
            Assert.Equal("b,c", Names(dao.FindAll(Restrictions.Gt("Amount", 1)).OrderBy(item => item.Name)));
            Assert.Equal("c,b,a", Names(dao.FindAll(new[] { Order.Desc("Amount") })));
            // With both paging arguments at 1 over amounts 1, 2, 3 in ascending order, the only
            // item returned is b.
            Assert.Equal("b", Names(dao.FindAll(1, 1, new[] { Order.Asc("Amount") })));
            Assert.Equal("a", Names(dao.FindAll(new ParamInfo { Name = "Amount", Value = 1 })));
            Assert.Equal("a,b", Names(dao.FindAll("from Item where Amount < 3 order by Amount")));
            // FindList gives projected values, here plain name strings, not entities.
            Assert.Equal(new[] { "a", "b", "c" }, dao.FindList("select Name from Item order by Name").Cast<string>());
            Assert.Equal("c", dao.FindFirst(new[] { Order.Desc("Amount") }).Name);
        }
    }
}
