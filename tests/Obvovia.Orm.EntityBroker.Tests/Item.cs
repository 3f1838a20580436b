/*
 * Test entity for the broker tests; Of builds one with Id zero unless an existing id is passed.
 */
namespace Obvovia.Orm.EntityBroker.Tests
{
    public class Item
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual int Amount { get; set; }

        public static Item Of(string name, int amount, int id = 0)
        {
            return new Item { Id = id, Name = name, Amount = amount };
        }
    }
}
