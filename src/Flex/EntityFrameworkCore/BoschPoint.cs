/*
 * Holds one point record with its numbering, text, alarm and flag fields, and gives it an identity
 * made of Site, ID, PanelId and AreaId together. Equals and GetHashCode read the same four fields,
 * so two instances that compare equal always produce the same hash, which hash-based collections
 * rely on.
 */
namespace Flex.EntityFrameworkCore
{
    public class BoschPoint
    {
        public BoschPoint()
        {

            // A new point starts on site 1 with every numeric level and flag at 0. The strings and
            // the two dates are not set here and keep their type defaults.
            this.Site = 1;
            this.SecLevel = 0;
            this.Priority = 0;
            this.HostMacro = 0;
            this.Camera = 0;
            this.ExcludeFromAlarm = 0;
            this.NoLoadHomePage = 0;
        }

        public virtual int Site { get; set; }
        public virtual int ID { get; set; }
        public virtual int PanelId { get; set; }
        public virtual int AreaId { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual string HomePage { get; set; }
        public virtual string AlarmText { get; set; }
        public virtual string AlarmMedia { get; set; }
        public virtual int SecLevel { get; set; }
        public virtual int Priority { get; set; }
        public virtual int HostMacro { get; set; }
        public virtual int Camera { get; set; }
        public virtual int ExcludeFromAlarm { get; set; }
        public virtual int NoLoadHomePage { get; set; }
        public virtual System.DateTime CreateDate { get; set; }
        public virtual System.DateTime LastChangeDate { get; set; }


        /// <summary>
        /// Returns false for null or for any object of another type. It then checks the four key
        /// fields in order and stops at the first mismatch; texts, levels and dates play no part.
        /// </summary>
        public override bool Equals(object obj)
        {
            BoschPoint t = obj as BoschPoint;
            if (t == null)
                return false;
            if (!object.Equals(this.Site, t.Site))
                return false;
            if (!object.Equals(this.ID, t.ID))
                return false;
            if (!object.Equals(this.PanelId, t.PanelId))
                return false;
            if (!object.Equals(this.AreaId, t.AreaId))
                return false;
        
            return true;
        }

        

        public override int GetHashCode()
        {
            // An int hashes to its own value, so Site 1, ID 2, PanelId 3 and AreaId 4 give
            // 13*7+1=92, 92*7+2=646, 646*7+3=4525 and 4525*7+4=31679. Large values wrap in the
            // default unchecked context.
            int hash = 13;
            hash = (hash * 7) + this.Site.GetHashCode();
            hash = (hash * 7) + this.ID.GetHashCode();
            hash = (hash * 7) + this.PanelId.GetHashCode();
            hash = (hash * 7) + this.AreaId.GetHashCode();
            return hash;
        }
    }
}
