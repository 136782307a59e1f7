/*
 * Holds one level with an ID, a description, a default time zone number and ValidFrom and ValidTo
 * dates that may each be null; Override starts at 0.
 */
using System;
using System.ComponentModel;

namespace Flex.EntityFrameworkCore
{
    public class EngageLevel
    {
        public virtual int UniqueKey { get; set; }
        public virtual int ID { get; set; }
        public virtual string? Description { get; set; }
        public virtual int DefaultTimeZone { get; set; }
        public virtual DateTime? ValidFrom { get; set; }
        public virtual DateTime? ValidTo { get; set; }
        public virtual int Override { get; set; }

        public EngageLevel()
        {
            Override = 0;
        }
    }
}
