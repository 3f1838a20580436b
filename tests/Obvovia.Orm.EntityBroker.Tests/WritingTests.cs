/*
 * Checks that each broker write reaches the table, reading back through Table's own session, and
 * that a refused create, alone or within a list, leaves the table unchanged.
 */
using System.Collections.Generic;
using NHibernate;
using Xunit;

namespace Obvovia.Orm.EntityBroker.Tests
{
    public class WritingTests
    {
        [Fact]
        public void EachWriteLeavesItsRowsInTheTable()
        {
            Table.Clear();
            // One broker is reused for the creates and deletes below.
            EntityDaoBroker<Item> dao = new EntityDaoBroker<Item>();

            Item a = Item.Of("a", 1);
            dao.Create(a);
            Assert.Equal("a:1", Table.Rows());

            List<Item> bc = new List<Item> { Item.Of("b", 2), Item.Of("c", 3) };
            dao.Create(bc);
            dao.Save(Item.Of("d", 4));
            Assert.Equal("a:1,b:2,c:3,d:4", Table.Rows());

            // detached copies, updated through another session
            EntityDaoBroker<Item> other = new EntityDaoBroker<Item>();
            // Of with an existing id builds a detached object, and Update writes its values over
            // the stored row.
            other.Update(Item.Of("a", 10, a.Id));
            other.Update(new List<Item> { Item.Of("b", 20, bc[0].Id), Item.Of("c", 30, bc[1].Id) });
            Assert.Equal("a:10,b:20,c:30,d:4", Table.Rows());

            dao.Delete(a);
            dao.Delete(bc);
            Assert.Equal("d:4", Table.Rows());

            // Passing false leaves the insert unflushed, so e appears only after Flush.
            dao.Create(Item.Of("e", 5), false);
            Assert.Equal("d:4", Table.Rows());
            dao.Flush();
            Assert.Equal("d:4,e:5", Table.Rows());

            // DeleteAll takes a condition on entity properties; only e has an amount above 4.
            dao.DeleteAll("Amount > 4");
            Assert.Equal("d:4", Table.Rows());
            // With no condition, every row goes.
            dao.DeleteAll();
            Assert.Equal("", Table.Rows());
        }

        [Fact]
        public void RefusedWriteReachesTheCallerAndLeavesNoRow()
        {
            Table.Clear();
            new EntityDaoBroker<Item>().Create(Item.Of("a", 1));

            // A second item named a is refused with an ADOException that reaches the caller.
            Assert.ThrowsAny<ADOException>(() => new EntityDaoBroker<Item>().Create(Item.Of("a", 2)));
            Assert.Equal("a:1", Table.Rows());

            // the whole list is refused when one of its entities is
            Assert.ThrowsAny<ADOException>(() => new EntityDaoBroker<Item>().Create(new List<Item> { Item.Of("b", 2), Item.Of("a", 3) }));
            // The table still holding only a:1 shows that b was not kept either.
            Assert.Equal("a:1", Table.Rows());
        }
    }
}
