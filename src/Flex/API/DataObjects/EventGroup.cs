/*
 * Names an event group by key and source system, with an optional icon number.
 */
namespace Flex.API.DataObjects
{
    public class EventGroup
    {
        public string Description { get; set; }
        public int? IconUsed { get; set; }
        public int SourceSystem { get; set; }
        public int UniqueKey { get; set; }
    }
}
