/*
 * Holds one event group's number, description, optional icon number and SrcSystem, with an
 * EventDescriptions list; each EventDescription refers back to an EventGroup, and the constructor
 * sets SrcSystem to 0 and starts the list empty.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Flex.EntityFrameworkCore
{
    public class EventGroup
    {
        public virtual int Group { get; set; }
        public virtual string? GroupDescription { get; set; }
        public virtual int? IconUsed { get; set; }
        public virtual int SrcSystem { get; set; }
        public virtual IList<EventDescription>? EventDescriptions { get; set;}
        public EventGroup()
        {
            SrcSystem = 0;
            EventDescriptions = new List<EventDescription>();
        }
    }
}
