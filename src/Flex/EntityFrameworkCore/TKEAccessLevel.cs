/*
 * Holds one access level row with a default time zone and an optional validity window; identity is
 * the pair UniqueKey and ID, which both Equals and GetHashCode use.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class TKEAccessLevel
    {
        public TKEAccessLevel()
        {
        }

        public virtual int UniqueKey { get; set; }
        public virtual int ID { get; set; }
        public virtual string Description { get; set; }
        public virtual int DefaultTZ { get; set; }
        /// <summary>
        /// ValidFrom and ValidTo may each be null, and nothing here checks that ValidFrom comes
        /// before ValidTo.
        /// </summary>
        public virtual DateTime? ValidFrom { get; set; }
        public virtual DateTime? ValidTo { get; set; }


        public override bool Equals(object obj)
        {
            var c = obj as TKEAccessLevel;
            if (c == null)
            {
                return false;
            }
            if (!object.Equals(this.UniqueKey, c.UniqueKey)) { return false; }
            if (!object.Equals(this.ID, c.ID)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash is (91 + UniqueKey) * 7 + ID; UniqueKey 5 and ID 1 give 96 * 7 + 1 = 673.
            var iRslt = 13 * 7;
            iRslt = (iRslt + this.UniqueKey.GetHashCode()) * 7;
            iRslt = iRslt + this.ID.GetHashCode();

            return iRslt;
        }
    }
}
