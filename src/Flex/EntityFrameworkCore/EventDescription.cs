/*
 * Describes one event type by EventTypeIndex, with its transaction text, Group and SubGroup
 * numbers, LOG, Display, RTN and Alarm flags, and optional Priority and EventFlags. It refers to
 * an EventGroup, which in turn keeps an EventDescriptions list; SrcSystem starts at 0.
 */
namespace Flex.EntityFrameworkCore
{
    public class EventDescription
    {
        public virtual int EventTypeIndex { get; set; }
        public virtual string? TransactionDescription { get; set; }
        public virtual int Group { get; set; }
        public virtual int SubGroup { get; set; }
        public virtual bool LOG { get; set; }
        public virtual bool Display { get; set; }
        public virtual bool RTN { get; set; }
        public virtual bool Alarm { get; set; }
        public virtual int? Priority { get; set; }
        public virtual int? EventFlags { get; set; }
        public virtual int SrcSystem { get; set; }
        public virtual EventGroup? EventGroup { get; set; }

        public EventDescription()
        {
           SrcSystem = 0;
        }
    }
}
