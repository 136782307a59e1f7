/*
 * A keyed value under a category, with the category held as plain text.
 */
namespace Flex.API.DataObjects
{
    public class DraravanEntry
    {
        public string Category { get; set; }
        public int Key { get; set; }
        public string Value { get; set; }
    }
}
