/*
 * Holds a copy of a keycard's fields together with the moment it was deleted, and its identity is
 * KeycardID and DateDeleted together. Because DateDeleted is part of that identity, the same
 * KeycardID deleted at two different times forms two distinct records. Equals and GetHashCode read
 * the same two fields in the same order, so equal instances always share a hash.
 */
namespace Flex.EntityFrameworkCore
{
    public partial class DeletedKeycard
    {
        public DeletedKeycard()
        {

            // The four flags start false, and TriggerCode and Flags start at 0. ADAMode and
            // DisableUseCount are not set here and start false by type default, and the other
            // nullable fields start null.
            this.Active = false;
            this.FreePass = false;
            this.VIP = false;
            this.DisableAPB = false;
            this.TriggerCode = 0;
            this.Flags = 0;
        }

        public virtual int KeycardID { get; set; }
        public virtual System.DateTime DateDeleted { get; set; }
        public virtual int TenantID { get; set; }
        /// <summary>
        /// KeyNumber and HotStamp are nullable ulong, so they can hold values beyond long's
        /// positive range.
        /// </summary>
        public virtual System.Nullable<ulong> KeyNumber { get; set; }
        public virtual System.Nullable<int> Site { get; set; }
        public virtual System.Nullable<ulong> HotStamp { get; set; }
        public virtual System.Nullable<int> FacilityCode { get; set; }
        public virtual System.Nullable<int> IssueCode { get; set; }
        public virtual System.Nullable<int> PIN { get; set; }
        public virtual System.Nullable<int> Cardtype { get; set; }
        public virtual System.Nullable<System.DateTime> StartDate { get; set; }
        public virtual System.Nullable<System.DateTime> StopDate { get; set; }
        public virtual System.Nullable<int> UserID { get; set; }
        public virtual System.Nullable<int> APBMode { get; set; }
        public virtual bool ADAMode { get; set; }
        public virtual System.Nullable<int> DisabledReason { get; set; }
        public virtual string DisabledDescription { get; set; }
        public virtual System.Nullable<int> UseCount { get; set; }
        public virtual System.Nullable<System.DateTime> VacationDate { get; set; }
        public virtual System.Nullable<System.DateTime> UpgradeDate { get; set; }
        public virtual System.Nullable<int> VacationDuration { get; set; }
        public virtual System.Nullable<int> UpgradeDuration { get; set; }
        public virtual bool Active { get; set; }
        public virtual bool FreePass { get; set; }
        public virtual bool VIP { get; set; }
        public virtual bool DisableAPB { get; set; }
        public virtual bool DisableUseCount { get; set; }
        public virtual System.Nullable<int> AssetGroup { get; set; }
        public virtual System.Nullable<int> TriggerCode { get; set; }
        public virtual System.Nullable<int> Flags { get; set; }
        public virtual string Token { get; set; }
        public virtual string CardNumber { get; set; }


        /// <summary>
        /// DateTime equality compares ticks, so DateDeleted must match to the tick for two records
        /// to be equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            DeletedKeycard t = obj as DeletedKeycard;
            if (t == null)
                return false;
            if (!object.Equals(this.KeycardID, t.KeycardID))
                return false;
            if (!object.Equals(this.DateDeleted, t.DateDeleted))
                return false;
        
            return true;
        }

        

        public override int GetHashCode()
        {
            // KeycardID 3 gives 13*7+3 = 94 after the first step, then 94*7 = 658 plus the hash of
            // DateDeleted.
            int hash = 13;
            hash = (hash * 7) + this.KeycardID.GetHashCode();
            hash = (hash * 7) + this.DateDeleted.GetHashCode();
            return hash;
        }
    }
}
