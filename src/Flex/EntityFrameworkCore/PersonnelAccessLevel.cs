/*
 * Links a keycard to an access level at a site and SSP. It carries a tenant, a precision flag and
 * an optional temporary upgrade with a start date and duration. Equality and hashing cover ID,
 * KeycardID, Site, SSP and AccessLevel, so rows equal on all five are equal even if their other
 * fields differ.
 */
using System;

#nullable disable

namespace Flex.EntityFrameworkCore
{
    public partial class PersonnelAccessLevel
    {
        public PersonnelAccessLevel()
        {
            // A new row has Site 1, SSP 0 and no upgrade: TempUpgrade is false, UpgDuration is 0
            // and UpgDate stays null.
            Site = 1;
            SSP = 0;
            TempUpgrade = false;
            UpgDuration = 0;
        }

        public virtual int ID { get; set; }
        public virtual int KeycardID { get; set; }
        public virtual int Site { get; set; }
        public virtual int SSP { get; set; }
        public virtual int AccessLevel { get; set; }
        public virtual int TenantID { get; set; }
        public virtual bool PrecisionAccess { get; set; }
        public virtual bool? TempUpgrade { get; set; }
        public virtual DateTime? UpgDate { get; set; }
        public virtual int? UpgDuration { get; set; }
        public virtual Guid UniqueKey { get; set; }

        public virtual Keycard Keycard { get; set; }

        /// <summary>
        /// A null or non-PersonnelAccessLevel argument returns false. TenantID, PrecisionAccess and
        /// the upgrade fields do not affect equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is PersonnelAccessLevel compareTo))
            {
                return false;
            }
            if (!Equals(ID, compareTo.ID))
                return false;
            if (!Equals(KeycardID, compareTo.KeycardID))
                return false;
            if (!Equals(Site, compareTo.Site))
                return false;
            if (!Equals(SSP, compareTo.SSP))
                return false;
            if (!Equals(AccessLevel, compareTo.AccessLevel))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // ID 1, KeycardID 2, Site 1, SSP 0 and AccessLevel 3 give ((((91+1)*7+2)*7+1)*7+0)*7+3
            // = 221630.
            return ((((13 * 7 + ID.GetHashCode()) * 7 +
                    KeycardID.GetHashCode()) * 7 +
                   Site.GetHashCode()) * 7 + SSP.GetHashCode()) * 7 +
                   AccessLevel.GetHashCode();
        }
    }
}
