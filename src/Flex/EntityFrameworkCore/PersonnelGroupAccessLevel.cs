/*
 * Links a group to a keycard, with the time the link was added and an optional last download time.
 * Equality and hashing use only GroupID and KeyCardID, so two links for the same pair are equal
 * whatever their dates.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public partial class PersonnelGroupAccessLevel
    {
        public virtual int GroupID { get; set; }
        public virtual int KeyCardID { get; set; }
        public virtual DateTime? LastDownload { get; set; }
        public virtual DateTime DateAdded { get; set; }

        public virtual Keycard Keycard { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is PersonnelGroupAccessLevel compareTo))
            {
                return false;
            }
            if (!Equals(GroupID, compareTo.GroupID))
                return false;
            if (!Equals(KeyCardID, compareTo.KeyCardID))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // GroupID 2 and KeyCardID 5 give (91+2)*7+5 = 656.
            return (13 * 7 + GroupID.GetHashCode()) * 7 + KeyCardID.GetHashCode();
        }
    }
}
