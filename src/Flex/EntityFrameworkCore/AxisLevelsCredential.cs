/*
 * Joins one AxisLevel to one Keycard. LevelKey and KeycardID hold the keys, and the AxisLevel and
 * Keycard properties hold the objects, with no code keeping the two pairs in step.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// LevelsCredentialFromDatabase class, for LevelsCredential
    ///</summary>
    public class AxisLevelsCredential
    {
        public AxisLevelsCredential()
		{
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual System.Guid? LevelKey { get; set; }

        public virtual System.Nullable<int> KeycardID { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties


        public virtual AxisLevel AxisLevel
        {
            get; set;
        }

        public virtual Keycard Keycard
        {
            get; set;
        }


		#endregion

    }
}
