/*
 * Plain entity holding a numeric identifier and its text.
 */
namespace Example.Entities
{
    public class Note
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }
}
