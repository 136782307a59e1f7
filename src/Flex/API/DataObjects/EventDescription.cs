/*
 * Settings for one event type: its text, group index, priority, source system and flags for
 * display, alarm, logging and return to normal.
 */
namespace Flex.API.DataObjects
{
    public class EventDescription
    {
        public string Description { get; set; }
        public bool Display { get; set; }
        public int GroupIndex { get; set; }
        public bool IsAlarm { get; set; }
        public bool Log { get; set; }
        public int Priority { get; set; }
        public bool ReturnToNormal { get; set; }
        public int SourceSystem { get; set; }
        public int UniqueId { get; set; }
    }
}
