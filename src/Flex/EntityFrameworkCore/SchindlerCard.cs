/*
 * Holds one Schindler card for a keycard and a user: key number, facility code, active flag,
 * copies of name and department, credential format, a validity window, and create and update
 * times. It has navigations to the keycard, the person and the card's profiles, which start as an
 * empty list. Equality and hashing use KeyCardId and UserId only.
 */
using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public partial class SchindlerCard
    {
        public SchindlerCard()
        {
            SchindlerCardsProfiles = new List<SchindlerCardsProfile>();
        }

        public virtual int KeyCardId { get; set; }
        public virtual int UserId { get; set; }
        public virtual int Status { get; set; }
        public virtual long? KeyNumber { get; set; }
        public virtual int? FacilityCode { get; set; }
        public virtual bool? Active { get; set; }
        public virtual string LastName { get; set; }
        public virtual string FirstName { get; set; }
        public virtual int? CredentialFormat { get; set; }
        public virtual DateTime? StartDate { get; set; }
        public virtual DateTime? StopDate { get; set; }
        public virtual string Department { get; set; }
        /// <summary>
        /// CreateDate and LastUpdateDate are non-nullable and not set here, so a new card holds
        /// DateTime.MinValue in both until they are assigned.
        /// </summary>
        public virtual DateTime CreateDate { get; set; }
        public virtual DateTime LastUpdateDate { get; set; }

        public virtual Keycard Keycard { get; set; }
        public virtual Personnel Personnel { get; set; }
        public virtual IList<SchindlerCardsProfile> SchindlerCardsProfiles { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is SchindlerCard compareTo))
            {
                return false;
            }
            if (!Equals(KeyCardId, compareTo.KeyCardId))
                return false;
            if (!Equals(UserId, compareTo.UserId))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // KeyCardId 10 and UserId 20 give (91+10)*7+20 = 727.
            return (13 * 7 + KeyCardId.GetHashCode()) * 7 + UserId.GetHashCode();
        }
    }
}
