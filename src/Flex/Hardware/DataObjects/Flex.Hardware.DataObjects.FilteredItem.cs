/*
 * Identifies one item by its unique key and a numeric object type code.
 */
namespace Flex.Hardware.DataObjects
{
    public class FilteredItem
    {
        public System.Guid UniqueKey { get; set; }
        public int ObjectType { get; set; }
    }

}
