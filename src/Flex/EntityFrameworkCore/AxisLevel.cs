/*
 * Describes a level with an optional int ID, a time schedule number and an optional ValidFrom to
 * ValidTo window. It lists the AxisLevelsDoor and AxisLevelsCredential links that attach doors and
 * keycards to it.
 */
using System;
using System.Collections.Generic;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// LevelAxisFromDatabase class, for LevelAxis
    ///</summary>
    public class AxisLevel
    {
        public AxisLevel()
		{
			Doors = new List<AxisLevelsDoor>();
			Credentials = new List<AxisLevelsCredential>();
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual int? ID { get; set; }

        public virtual string Description { get; set; }

        public virtual int? TimeScheduleId { get; set; }

        /// <summary>
        /// Both bounds are nullable, and nothing here checks that ValidFrom comes before ValidTo.
        /// </summary>
        public virtual DateTime? ValidFrom { get; set; }

        public virtual DateTime? ValidTo { get; set; }

        #endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties

        public virtual IList<AxisLevelsDoor> Doors
        {
            get; set;
        }

        public virtual IList<AxisLevelsCredential> Credentials
        {
            get; set;
        }


		#endregion

    }
}
