/*
 * Links a Schindler card to an interface, with the current and previous master group, a profile
 * name, a status and a last download time. It has navigations to the setting, the master group and
 * the card. Both master group values start at 0. Equality and hashing use KeycardId and
 * InterfaceId, so profiles for the same card and interface are equal whatever their other fields
 * hold.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public partial class SchindlerCardsProfile
    {
        public SchindlerCardsProfile()
        {
            MasterGroup = 0;
            LastMasterGroup = 0;
        }

        public virtual int KeycardId { get; set; }
        public virtual int InterfaceId { get; set; }
        public virtual int MasterGroup { get; set; }
        public virtual int LastMasterGroup { get; set; }
        public virtual string ProfileName { get; set; }
        public virtual int Status { get; set; }
        public virtual DateTime? LastDownloadDate { get; set; }

        public virtual SchindlerSetting SchindlerSetting { get; set; }
        public virtual SchindlerMasterGroup SchindlerMasterGroup { get; set; }
        public virtual SchindlerCard SchindlerCard { get; set; }

        /// <summary>
        /// A null or non-SchindlerCardsProfile argument returns false. MasterGroup, Status and
        /// ProfileName do not affect equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SchindlerCardsProfile compareTo))
            {
                return false;
            }
            if (!Equals(KeycardId, compareTo.KeycardId))
                return false;
            if (!Equals(InterfaceId, compareTo.InterfaceId))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // KeycardId 10 and InterfaceId 2 give (91+10)*7+2 = 709.
            return (13 * 7 + KeycardId.GetHashCode()) * 7 + InterfaceId.GetHashCode();
        }
    }
}
