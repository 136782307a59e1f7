/*
 * Holds one kiosk row placed by group, floor, kiosk number and location, with mode values, a door
 * reference and a Guid key. Identity is the four values GroupNo, FloorNo, KioskNo and Location;
 * UniqueKey and the door fields play no part in Equals or GetHashCode.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class TKEKiosk
    {
        public TKEKiosk()
        {
            SleepMode = 0;
            PINEntryMode = 0;
            DoorSrc = 0;
            HostMacro = 0;
            UseRegisterCall = 0;
            UseDEDCardSwipe = 0;
        }

        public virtual int GroupNo { get; set; }
        public virtual int FloorNo { get; set; }
        public virtual int KioskNo { get; set; }
        public virtual int Location { get; set; }
        public virtual int SleepMode { get; set; }
        public virtual int PINEntryMode { get; set; }
        public virtual int DoorSrc { get; set; }
        /// <summary>
        /// DoorId is a non-nullable int while DoorKey is a nullable Guid; nothing here requires the
        /// two to agree.
        /// </summary>
        public virtual int DoorId { get; set; }
        public virtual Guid? DoorKey { get; set; }
        public virtual int HostMacro { get; set; }
        public virtual int UseRegisterCall { get; set; }
        public virtual int UseDEDCardSwipe { get; set; }
        public virtual string Description { get; set; }
        public virtual Guid UniqueKey { get; set; }

        public override bool Equals(object obj)
        {
            var c = obj as TKEKiosk;
            if (c == null)
            {
                return false;
            }
            if (!object.Equals(this.GroupNo, c.GroupNo)) { return false; }
            if (!object.Equals(this.FloorNo, c.FloorNo)) { return false; }
            if (!object.Equals(this.KioskNo, c.KioskNo)) { return false; }
            // Location is part of identity, so the same kiosk number at two locations counts as
            // two kiosks.
            if (!object.Equals(this.Location, c.Location)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            // The four keys fold as (((91 + GroupNo) * 7 + FloorNo) * 7 + KioskNo) * 7 + Location;
            // for all ones: 645, then 4516, then 31613.
            var iRslt = 13 * 7;
            iRslt = (iRslt + this.GroupNo.GetHashCode()) * 7;
            iRslt = (iRslt + this.FloorNo.GetHashCode()) * 7;
            iRslt = (iRslt + this.KioskNo.GetHashCode()) * 7;
            iRslt = iRslt + this.Location.GetHashCode();

            return iRslt;
        }
    }
}
