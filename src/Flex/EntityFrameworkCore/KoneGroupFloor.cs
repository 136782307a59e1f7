/*
 * Holds per-floor settings for one GroupId, FloorId and State combination: source and destination
 * front and rear values, an override code and an optional expiry. Equality and hashing use only
 * those three key fields, so rows that differ only in their settings compare equal and hash alike.
 */
using System;

#nullable disable

namespace Flex.EntityFrameworkCore
{
    public partial class KoneGroupFloor
    {
        public KoneGroupFloor()
        {
        }

        public virtual int GroupId { get; set; }
        public virtual int FloorId { get; set; }
        public virtual int State { get; set; }

        public virtual int SrcFrontTz { get; set; }
        public virtual int SrcRearTz { get; set; }
        public virtual int DestFrontTz { get; set; }
        public virtual int DestRearTz { get; set; }

        /// <summary>
        /// If Override = 6 this means Custom Cab Call associated with the GroupId/FloorId/State combo
        /// </summary>
        public virtual int Override { get; set; }

        public virtual DateTime? OverrideExpires { get; set; }

        /// <summary>
        /// A null or non-KoneGroupFloor argument returns false. Each int key is boxed into the
        /// static object.Equals, which compares the values.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is KoneGroupFloor compareTo))
            {
                return false;
            }
            if (!Equals(GroupId, compareTo.GroupId))
                return false;
            if (!Equals(FloorId, compareTo.FloorId))
                return false;
            if (!Equals(State, compareTo.State))
                return false;

            return true;
        }

        /// <summary>
        /// An int hashes to itself, so GroupId 1, FloorId 2 and State 3 give ((91+1)*7+2)*7+3 =
        /// 4525. Since the hash comes from the key fields, they must not change while the object
        /// sits in a hash-based collection.
        /// </summary>
        public override int GetHashCode()
        {
            return ((13 * 7 + GroupId.GetHashCode()) * 7 + FloorId.GetHashCode()) * 7 + State.GetHashCode();
        }
    }
}
