/*
 * Pairs a level, by LevelKey, with a door, by DoorReference, and a time zone number.
 */
namespace Flex.EntityFrameworkCore
{
    public class EngageLevelsDoor
    {
        public virtual int UniqueKey { get; set; }
        public virtual int LevelKey { get; set; }
        public virtual string? DoorReference { get; set; }
        public virtual int TimeZoneId { get; set; }
    }
}
