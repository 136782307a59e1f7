/*
 * Holds one access area row as a plain object. It has a required int key, mostly nullable int
 * settings, two nullable decimals, a Guid and a Controller object reference. All members are
 * virtual auto-properties, so a subclass such as a proxy can override them, and no member reads or
 * checks another.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AccessAreaFromDatabase class, for AccessArea
    ///</summary>
    public class AccessArea
    {
        /// <summary>
        /// Starts CurrState, RightsMask and HostMacro at 0 rather than null, so a new object
        /// carries 0 for them until set; every other nullable property stays null.
        /// </summary>
        public AccessArea()
		{
			this.CurrState = 0;
             this.RightsMask = 0;
             this.HostMacro = 0;
		}

		#region Prototypal Properties

        public virtual int AccessAreaID { get; set; }

        public virtual int? Site { get; set; }

        public virtual int? Controller { get; set; }

        public virtual int? AreaNumber { get; set; }

        public virtual string Description { get; set; }

        public virtual int? MultiOccupancy { get; set; }

        public virtual int? AccessControl { get; set; }

        public virtual int? OccupancyControl { get; set; }

        public virtual int? OccupancySet { get; set; }

        public virtual int? OccupancyMax { get; set; }

        public virtual int? OccupancyUp { get; set; }

        public virtual int? OccupancyDown { get; set; }

        public virtual int? CurrState { get; set; }

        public virtual int? RightsMask { get; set; }

        public virtual int? HostMacro { get; set; }

        public virtual int? ThreatManager { get; set; }

        public virtual int? DistributionMask { get; set; }

        public virtual int? WaitTime { get; set; }

        public virtual int? RelayPoint { get; set; }

        public virtual int? RelaySIO { get; set; }

        public virtual int? SpecialUser { get; set; }

        public virtual decimal? Custodian { get; set; }

        public virtual int? PackedAddress { get; set; }

        public virtual int? DNAUSN { get; set; }

        public virtual decimal? TSMacroID { get; set; }

        public virtual System.Guid UniqueKey { get; set; }

		#endregion

		#region Foreign Key Properties


		#endregion
		#region Navigation Properties


        /// <summary>
        /// Set only from outside; nothing here keeps this object consistent with the Controller
        /// number above.
        /// </summary>
        public virtual Controller ControllerRecord
        {
            get; set;
        }


		#endregion

    }
}
