/*
 * Pairs a group with a user, and the identity is the two identifiers together, so a given pair
 * occurs at most once in a hash set.
 */
namespace Flex.EntityFrameworkCore
{
    public class BoschUserGroupLevel
    {
        public BoschUserGroupLevel()
        {

        }

        public virtual int GroupID { get; set; }
        public virtual int UserID { get; set; }


        public override bool Equals(object obj)
        {
            BoschUserGroupLevel t = obj as BoschUserGroupLevel;
            if (t == null)
                return false;
            if (!object.Equals(this.GroupID, t.GroupID))
                return false;
            if (!object.Equals(this.UserID, t.UserID))
                return false;
        
            return true;
        }

        

        public override int GetHashCode()
        {
            int hash = 13;
            // GroupID 2 and UserID 5 hash to (13*7+2)*7+5 = 656, while the swapped pair gives
            // (13*7+5)*7+2 = 674, so field order matters.
            hash = (hash * 7) + this.GroupID.GetHashCode();
            hash = (hash * 7) + this.UserID.GetHashCode();
            return hash;
        }
    }
}
