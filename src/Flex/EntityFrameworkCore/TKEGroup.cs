/*
 * Holds one group row with its number, name, Elevators and Floors values that both start at 0, and
 * a Guid key.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class TKEGroup
    {
        public TKEGroup()
        {
            Elevators = 0;
            Floors = 0;
        }

        public virtual int GroupNo { get; set; }
        public virtual string GroupName { get; set; }
        public virtual int Elevators { get; set; }
        public virtual int Floors { get; set; }
        public virtual Guid UniqueKey { get; set; }
    }
}
