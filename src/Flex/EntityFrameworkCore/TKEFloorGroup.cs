/*
 * Holds one named floor group with a Guid key; DefaultTZ starts at 1 rather than 0.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class TKEFloorGroup
    {
        public TKEFloorGroup()
        {
            DefaultTZ = 1;
        }

        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual int DefaultTZ { get; set; }
        public virtual Guid UniqueKey { get; set; }
    }
}
