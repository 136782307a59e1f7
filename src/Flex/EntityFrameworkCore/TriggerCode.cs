/*
 * Holds one trigger code description; identity is the triple TriggerID, Site and SSP, and the hash
 * folds them as ((91 + TriggerID) * 7 + Site) * 7 + SSP.
 */
namespace Flex.EntityFrameworkCore
{
    public class TriggerCode
    {
        public TriggerCode()
        {
        }
        public virtual int TriggerID { get; set; }
        public virtual int Site { get; set; }
        public virtual int SSP { get; set; }
        public virtual string Description { get; set; }


        public override bool Equals(object obj)
        {
            // A null argument or another type returns false; rows with equal keys but different
            // Description still compare equal.
            var c = obj as TriggerCode;
            if (c == null)
            {
                return false;
            }
            if (!object.Equals(this.TriggerID, c.TriggerID)) { return false; }
            if (!object.Equals(this.Site, c.Site)) { return false; }
            if (!object.Equals(this.SSP, c.SSP)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            var iRslt = 13 * 7;
            iRslt = (iRslt + this.TriggerID.GetHashCode()) * 7;
            iRslt = (iRslt + this.Site.GetHashCode()) * 7;
            iRslt = iRslt + this.SSP.GetHashCode();

            return iRslt;
        }
    }
}
