/*
 * Joins an AxisLevel to an AxisDoor through the LevelKey and DoorKey Guids, with an optional
 * TimeScheduleId for each pairing.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// LevelsDoorFromDatabase class, for LevelsDoor
    ///</summary>
    public class AxisLevelsDoor
    {
        public AxisLevelsDoor()
		{
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual System.Guid? LevelKey { get; set; }

        public virtual System.Guid? DoorKey { get; set; }

        /// <summary>
        /// Separate from AxisLevel.TimeScheduleId; nothing in this class picks between the two.
        /// </summary>
        public virtual int? TimeScheduleId { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties


        public virtual AxisDoor Door
        {
            get; set;
        }

        public virtual AxisLevel AxisLevel
        {
            get; set;
        }


		#endregion

    }
}
