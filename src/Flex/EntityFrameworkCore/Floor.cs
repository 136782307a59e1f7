using System;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// A floor on one controller, identified by the triple Site, SSP and Floor1.
    /// </summary>
    public class Floor
    {
        /// <summary>
        /// New floors default to site 1 on SSP 0 with a zero rights mask.
        /// </summary>
        public Floor()
        {
            this.Site = 1;
            this.SSP = 0;
            this.RightsMask = 0;
        }


        public virtual int Site { get; set; }



        public virtual int SSP { get; set; }



        public virtual int Floor1 { get; set; }



        public virtual string Name { get; set; }



        public virtual string Description { get; set; }



        public virtual int? RightsMask { get; set; }



        public virtual Guid UniqueKey { get; set; }



        public virtual Controller Controller { get; set; }




        //// <summary>
        /// We extend Equals to avoid unexpected behaviors with hash tables (Dictionaries)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Identity is Site, SSP and Floor1; Name, Description, RightsMask and UniqueKey are
            // left out.
            Floor p = obj as Floor;
            if (p == null)
                return false;
            else
            if (!Object.Equals(this.Site, p.Site)) return false;
            if (!Object.Equals(this.SSP, p.SSP)) return false;
            if (!Object.Equals(this.Floor1, p.Floor1)) return false;
            return true;
        }



        /// <summary>
        /// We extend hashcode in order to avoid unexpected behaviors with hash tables (dictionaries)
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Example: Site 1, SSP 0, Floor1 2 gives ((13*7+1)*7+0)*7+2 = 4510.
            int hash = 13;
            hash = (hash * 7) + this.Site.GetHashCode();
            hash = (hash * 7) + this.SSP.GetHashCode();
            hash = (hash * 7) + this.Floor1.GetHashCode();
            return hash;
        }
    }
}
