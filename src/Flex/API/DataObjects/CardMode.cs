/*
 * Card mode entry: an integer key, a description and an integer multiplier.
 */
namespace Flex.API.DataObjects
{
    public class CardMode
    {
        public int UniqueKey { get; set; }
        public string Description { get; set; }
        public int Multiplier { get; set; }
    }
}
