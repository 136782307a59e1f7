using System;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// A default access level for a group, keyed by GroupID, AccessLevelID and SrcSystem.
    /// </summary>
    public partial class GroupDefaultAccessLevel
    {
        /// <summary>
        /// SrcSystem starts at 0, so the same group and level coming from another source system is
        /// a separate entry.
        /// </summary>
        public GroupDefaultAccessLevel()
        {
            this.SrcSystem = 0;
        }


        public virtual int GroupID { get; set; }



        public virtual int AccessLevelID { get; set; }



        public virtual int SrcSystem { get; set; }



        public virtual Group Group { get; set; }



        public virtual AccessLevelDescription AccessLevelDescription { get; set; }




        //// <summary>
        /// We extend Equals to avoid unexpected behaviors with hash tables (Dictionaries)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // All three key fields must match; the navigation properties are ignored.
            GroupDefaultAccessLevel p = obj as GroupDefaultAccessLevel;
            if (p == null)
                return false;
            else
            if (!Object.Equals(this.GroupID, p.GroupID)) return false;
            if (!Object.Equals(this.AccessLevelID, p.AccessLevelID)) return false;
            if (!Object.Equals(this.SrcSystem, p.SrcSystem)) return false;
            return true;
        }



        /// <summary>
        /// We extend hashcode in order to avoid unexpected behaviors with hash tables (dictionaries)
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Example: GroupID 1, AccessLevelID 2, SrcSystem 0 gives ((13*7+1)*7+2)*7+0 = 4522.
            int hash = 13;
            hash = (hash * 7) + this.GroupID.GetHashCode();
            hash = (hash * 7) + this.AccessLevelID.GetHashCode();
            hash = (hash * 7) + this.SrcSystem.GetHashCode();
            return hash;
        }
    }
}
