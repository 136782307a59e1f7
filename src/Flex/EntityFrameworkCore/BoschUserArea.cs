/*
 * Records one user's authority level for an area on a given site and panel. Its identity is
 * BUserId, Site, PanelId and AreaId together, and AuthorityLevel is left out of both Equals and
 * GetHashCode, so two records that differ only in level count as the same entry.
 */
namespace Flex.EntityFrameworkCore
{
    public class BoschUserArea
    {
        public BoschUserArea()
        {

        }

        public virtual int BUserId { get; set; }
        public virtual int Site { get; set; }
        public virtual int PanelId { get; set; }
        public virtual int AreaId { get; set; }
        public virtual int AuthorityLevel { get; set; }


        public override bool Equals(object obj)
        {
            BoschUserArea t = obj as BoschUserArea;
            if (t == null)
                return false;
            if (!object.Equals(this.BUserId, t.BUserId))
                return false;
            if (!object.Equals(this.Site, t.Site))
                return false;
            if (!object.Equals(this.PanelId, t.PanelId))
                return false;
            if (!object.Equals(this.AreaId, t.AreaId))
                return false;
        
            return true;
        }

        

        public override int GetHashCode()
        {
            // Folds the four key fields with multiplier 7 from seed 13. For example, all four
            // equal to 1 give 92, 645, 4516 and finally 31613.
            int hash = 13;
            hash = (hash * 7) + this.BUserId.GetHashCode();
            hash = (hash * 7) + this.Site.GetHashCode();
            hash = (hash * 7) + this.PanelId.GetHashCode();
            hash = (hash * 7) + this.AreaId.GetHashCode();
            return hash;
        }
    }
}
