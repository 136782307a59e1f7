/*
 * Holds per-floor settings within a group: front and rear unlock time zones and an OverRide value
 * with an optional expiry. Identity is the pair GroupNo and FloorNo.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class TKEGroupFloor
    {
        public TKEGroupFloor()
        {
            FrontUnlockTZ = 0;
            RearUnlockTZ = 0;
            OverRide = 0;
        }

        public virtual int GroupNo { get; set; }
        public virtual int FloorNo { get; set; }
        public virtual int FrontUnlockTZ { get; set; }
        public virtual int RearUnlockTZ { get; set; }
        public virtual int OverRide { get; set; }
        /// <summary>
        /// OverRideExpires may be null; nothing in this class compares it with OverRide or with the
        /// clock.
        /// </summary>
        public virtual DateTime? OverRideExpires { get; set; }


        public override bool Equals(object obj)
        {
            var c = obj as TKEGroupFloor;
            if (c == null)
            {
                return false;
            }
            if (!object.Equals(this.GroupNo, c.GroupNo)) { return false; }
            if (!object.Equals(this.FloorNo, c.FloorNo)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash is (91 + GroupNo) * 7 + FloorNo; GroupNo 1 and FloorNo 4 give 644 + 4 =
            // 648.
            var iRslt = 13 * 7;
            iRslt = (iRslt + this.GroupNo.GetHashCode()) * 7;
            iRslt = iRslt + this.FloorNo.GetHashCode();

            return iRslt;
        }
    }
}
