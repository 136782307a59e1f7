/*
 * Holds one floor row with front and rear unlock time zone numbers and a Keycard list; the
 * constructor zeroes HasRear and both time zones and starts the list empty.
 */
using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class TKEFloor
    {
        public TKEFloor()
        {
            this.HasRear = 0;
            this.FrontUnlockTZ = 0;
            this.RearUnlockTZ = 0;

            Keycards = new List<Keycard>();
        }

        public virtual int FloorNo { get; set; }
        public virtual string FloorName { get; set; }
        public virtual int HasRear { get; set; }
        public virtual int FrontUnlockTZ { get; set; }
        public virtual int RearUnlockTZ { get; set; }
        public virtual Guid UniqueKey { get; set; }

        public virtual IList<Keycard> Keycards { get; set; }
    }
}
