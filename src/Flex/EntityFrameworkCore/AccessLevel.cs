/*
 * Represents one access level row whose identity, for equality and hashing, is the pair
 * AccessLevelID and DoorID. TimeSchedule, Elevator and UniqueKey take no part, so two objects that
 * differ only there compare equal.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AccessLevelFromDatabase class, for AccessLevel
    ///</summary>
    public class AccessLevel
    {
        public AccessLevel()
		{
			this.AccessLevelID = 0;
             this.DoorID = 0;
             this.TimeSchedule = 0;
		}

		#region Prototypal Properties

        public virtual int AccessLevelID { get; set; }

        public virtual int DoorID { get; set; }

        public virtual int TimeSchedule { get; set; }

        public virtual bool Elevator { get; set; }

        public virtual System.Guid UniqueKey { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
		#region Equals Method
		/// <summary>
		/// Returns false for null or any object that is not an AccessLevel or a subclass of it,
		/// then compares the two key fields by value.
		/// </summary>
		public override bool Equals(object obj)
        {
            AccessLevel equalTest = obj as AccessLevel;
            if (equalTest == null)
            {
                return false;
            }
            if (false == object.Equals(this.AccessLevelID, equalTest.AccessLevelID))
            {
                return false;
            }
            if (false == object.Equals(this.DoorID, equalTest.DoorID))
            {
                return false;
            }

            return true;
        }
		#endregion
		#region GetHashCode Method
		/// <summary>
		/// Mixes the same two keys as Equals, so equal objects hash alike; for example, ID 2 and
		/// door 5 give (13*7+2)*7+5 = 656, and large values wrap silently in unchecked int
		/// arithmetic.
		/// </summary>
		public override int GetHashCode()
        {
            int hashCode = 13;
            hashCode = (hashCode * 7) + AccessLevelID.GetHashCode();
            hashCode = (hashCode * 7) + DoorID.GetHashCode();
            return hashCode;
        }
		#endregion
    }
}
