/*
 * Holds a copy of one access-level assignment for a keycard, together with the moment it was
 * deleted. Its identity is ID and DateDeleted together, so KeycardID, Site and AccessLevel play no
 * part in equality.
 */
namespace Flex.EntityFrameworkCore
{
    public partial class DeletedPersonnelAccessLevel
    {
        public DeletedPersonnelAccessLevel()
        {

            // Site starts at 1 and SSP at 0 instead of null, and PrecisionAccess starts false.
            this.Site = 1;
            this.SSP = 0;
            this.PrecisionAccess = false;
        }

        public virtual int ID { get; set; }
        public virtual System.DateTime DateDeleted { get; set; }
        public virtual System.Nullable<int> TenantID { get; set; }
        public virtual int KeycardID { get; set; }
        public virtual System.Nullable<int> Site { get; set; }
        public virtual System.Nullable<int> SSP { get; set; }
        public virtual int AccessLevel { get; set; }
        public virtual bool PrecisionAccess { get; set; }


        public override bool Equals(object obj)
        {
            DeletedPersonnelAccessLevel t = obj as DeletedPersonnelAccessLevel;
            if (t == null)
                return false;
            if (!object.Equals(this.ID, t.ID))
                return false;
            if (!object.Equals(this.DateDeleted, t.DateDeleted))
                return false;
        
            return true;
        }

        

        public override int GetHashCode()
        {
            // ID 2 folds to 13*7+2 = 93, and the result is 93*7 = 651 plus the hash of
            // DateDeleted.
            int hash = 13;
            hash = (hash * 7) + this.ID.GetHashCode();
            hash = (hash * 7) + this.DateDeleted.GetHashCode();
            return hash;
        }
    }
}
