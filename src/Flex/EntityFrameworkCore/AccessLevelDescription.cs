/*
 * Describes one access level for a site, SSP and SSPAccessLevel triple, and that triple alone
 * decides equality and the hash code. The separate AccessLevelID, the text and the dates do not
 * take part. The constructor sets the int fields to 0 and creates an empty
 * GroupDefaultAccessLevels list, so group defaults can be added to a new object without a null
 * check.
 */
using System;
using System.Collections.Generic;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AccessLevelDescriptionFromDatabase class, for AccessLevelDescription
    ///</summary>
    public class AccessLevelDescription
    {
        /// <summary>
        /// RightsMask is nullable yet starts at 0, while Activation, Deactivation and the other
        /// nullable fields start null.
        /// </summary>
        public AccessLevelDescription()
		{
			this.Site = 0;
             this.SSP = 0;
             this.SSPAccessLevel = 0;
             this.AccessLevelID = 0;
             this.AccessLevelType = 0;
             this.RightsMask = 0;
             GroupDefaultAccessLevels = new List<GroupDefaultAccessLevel>();
		}

		#region Prototypal Properties

        public virtual int Site { get; set; }

        public virtual int SSP { get; set; }

        public virtual int SSPAccessLevel { get; set; }

        public virtual string Description { get; set; }

        public virtual int AccessLevelID { get; set; }

        public virtual int AccessLevelType { get; set; }

        public virtual int? RightsMask { get; set; }

        public virtual DateTime? Activation { get; set; }

        public virtual DateTime? Deactivation { get; set; }

        public virtual int? PackedAddress { get; set; }

        public virtual int? DNAUSN { get; set; }

        public virtual int? EscortCode { get; set; }

        public virtual int? LevelStatus { get; set; }

        public virtual int? Escort { get; set; }

        public virtual System.Guid UniqueKey { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties

        /// <summary>
        /// The setter is public, so a caller can replace the list created in the constructor or set
        /// it to null.
        /// </summary>
        public virtual IList<GroupDefaultAccessLevel> GroupDefaultAccessLevels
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
		/// An object with an equal triple but a different AccessLevelID or Description still counts
		/// as equal.
		/// </summary>
		public override bool Equals(object obj)
        {
            AccessLevelDescription equalTest = obj as AccessLevelDescription;
            if (equalTest == null)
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

            return true;
        }
		#endregion
		#region GetHashCode Method
		/// <summary>
		/// Uses exactly the fields Equals compares; for example, site 1, SSP 2 and level 3 give
		/// ((13*7+1)*7+2)*7+3 = 4525.
		/// </summary>
		public override int GetHashCode()
        {
            int hashCode = 13;
            hashCode = (hashCode * 7) + Site.GetHashCode();
            hashCode = (hashCode * 7) + SSP.GetHashCode();
            hashCode = (hashCode * 7) + SSPAccessLevel.GetHashCode();
            return hashCode;
        }
		#endregion
    }
}
