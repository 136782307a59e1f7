/*
 * Holds one site row whose identity is the pair Station and Site1. Equals and GetHashCode use only
 * those two values, so two instances with equal keys count as the same site whatever their other
 * fields hold.
 */
namespace Flex.EntityFrameworkCore
{
    public class Site
    {
        public Site()
        {
            // Station defaults to 1, and the nullable values below start at 0 rather than null.
            Station = 1;
            ConnectType = 0;
            LocalPort = 0;
            CurrStateAll = 0;
            RightsMask = 0;
        }

        public virtual int Station { get; set; }
        public virtual int Site1 { get; set; }
        public virtual string SiteName { get; set; }
        public virtual string SiteDescription { get; set; }
        public virtual string SiteLocation { get; set; }
        public virtual int? SitePort { get; set; }
        public virtual int? ConnectType { get; set; }
        public virtual int? LocalPort { get; set; }
        public virtual int? CurrStateAll { get; set; }
        public virtual int? RightsMask { get; set; }
        public virtual bool? NotCommunicating { get; set; }
        public virtual bool IsFQDN { get; set; }


        public override bool Equals(object obj)
        {
            // `as` gives null for a null argument or an object of another type, so both cases
            // return false; a subclass instance still passes.
            var c = obj as Site;
            if (c == null)
            {
                return false;
            }
            if (!object.Equals(this.Station, c.Station)) { return false; }
            if (!object.Equals(this.Site1, c.Site1)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash is (91 + Station) * 7 + Site1, since an int hashes to itself; for Station 1
            // and Site1 2 that is 92 * 7 + 2 = 646.
            var iRslt = 13 * 7;
            iRslt = (iRslt + this.Station.GetHashCode()) * 7;
            iRslt = iRslt + this.Site1.GetHashCode();

            return iRslt;
        }
    }
}
