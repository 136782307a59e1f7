/*
 * Holds a Count plus First and Last times for one Identifier, Service and Method; with no
 * constructor, all three start null.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class FlexAudit
    {
        public virtual Guid UniqueKey { get; set; }
        public virtual string? Identifier { get; set; }
        public virtual string? Service { get; set; }
        public virtual string? Method { get; set; }
        public virtual int? Count { get; set; }
        public virtual DateTime? First { get; set; }
        public virtual DateTime? Last { get; set; }
    }
}
