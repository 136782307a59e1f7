/*
 * Pairs an event group's numeric id with its description text.
 */
namespace Flex.Hardware.DataObjects
{
    public class EventGroup
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
