/*
 * Links a group to an access level on one site and SSP. The five-field key GroupID, Site, SSP,
 * SSPAccessLevel and SrcSystem defines equality and hashing. The nullable AccessLevelID and the
 * UniqueKey sit outside that key. Two navigation properties hold the related Group and Controller
 * objects when something sets them.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AccessLevelGroupFromDatabase class, for AccessLevelGroup
    ///</summary>
    public class AccessLevelGroup
    {
        /// <summary>
        /// All five key fields start at 0, so a fresh object equals any other unset one until its
        /// key is filled in.
        /// </summary>
        public AccessLevelGroup()
		{
			this.GroupID = 0;
             this.Site = 0;
             this.SSP = 0;
             this.SSPAccessLevel = 0;
             this.SrcSystem = 0;
		}

		#region Prototypal Properties

        public virtual int GroupID { get; set; }

        public virtual int Site { get; set; }

        public virtual int SSP { get; set; }

        public virtual int SSPAccessLevel { get; set; }

        public virtual int SrcSystem { get; set; }

        public virtual int? AccessLevelID { get; set; }

        public virtual System.Guid UniqueKey { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties


        public virtual Group Group
        {
            get; set;
        }

        public virtual Controller ControllerRecord
        {
            get; set;
        }


		#endregion
		#region Equals Method
		/// <summary>
		/// Checks the fields in key order and stops at the first mismatch.
		/// </summary>
		public override bool Equals(object obj)
        {
            AccessLevelGroup equalTest = obj as AccessLevelGroup;
            if (equalTest == null)
            {
                return false;
            }
            if (false == object.Equals(this.GroupID, equalTest.GroupID))
            {
                return false;
            }
            if (false == object.Equals(this.Site, equalTest.Site))
            {
                return false;
            }
            if (false == object.Equals(this.SSP, equalTest.SSP))
            {
                return false;
            }
            if (false == object.Equals(this.SSPAccessLevel, equalTest.SSPAccessLevel))
            {
                return false;
            }
            if (false == object.Equals(this.SrcSystem, equalTest.SrcSystem))
            {
                return false;
            }

            return true;
        }
		#endregion
		#region GetHashCode Method
		/// <summary>
		/// For keys 1,1,1,1,0 the steps are 13*7+1=92, 92*7+1=645, 645*7+1=4516, 4516*7+1=31613 and
		/// 31613*7+0=221291; bigger keys overflow and wrap in unchecked code.
		/// </summary>
		public override int GetHashCode()
        {
            int hashCode = 13;
            hashCode = (hashCode * 7) + GroupID.GetHashCode();
            hashCode = (hashCode * 7) + Site.GetHashCode();
            hashCode = (hashCode * 7) + SSP.GetHashCode();
            hashCode = (hashCode * 7) + SSPAccessLevel.GetHashCode();
            hashCode = (hashCode * 7) + SrcSystem.GetHashCode();
            return hashCode;
        }
		#endregion
    }
}
