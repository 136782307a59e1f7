/*
 * Holds the settings of one event description: its text, group index, id and priority, and flags
 * for display, alarm, logging and return to normal.
 */
namespace Flex.Hardware.DataObjects
{
    public class EventDescription
    {
        public string Description { get; set; }
        public bool Display { get; set; }
        public int GroupIndex { get; set; }
        public int UniqueId { get; set; }
        public bool IsAlarm { get; set; }
        public bool Log { get; set; }
        public int Priority { get; set; }
        public bool ReturnToNormal { get; set; }
    }
}
