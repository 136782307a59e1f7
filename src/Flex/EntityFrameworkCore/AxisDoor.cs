/*
 * Describes a door on a controller, with display text, alarm settings and a set of hardware
 * points. Each point appears twice: as a nullable Guid such as Reader or StrikeSecondary, and as
 * an AxisIoInfo navigation such as DoorReader or DoorStrikeSecondary. The class never copies one
 * into the other, so whatever loads or saves a door must keep both sides consistent.
 * Configurations and AccessLevels link the door to AxisConfig settings and AxisLevelsDoor entries.
 */
using System;
using System.Collections.Generic;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// DoorAxisFromDatabase class, for DoorAxis
    ///</summary>
    public class AxisDoor
    {
        /// <summary>
        /// The eight int settings start at 0 and both lists start empty. Every Guid and string
        /// starts null, so a new door refers to no controller or hardware point.
        /// </summary>
        public AxisDoor()
		{
			this.SecLevel = 0;
             this.Priority = 0;
             this.HostMacro = 0;
             this.Camera = 0;
             this.LocalAlarm = 0;
             this.NoLoadAlarmPage = 0;
             this.ExcludeFromAlarm = 0;
             this.NoLoadHomePage = 0;
             Configurations = new List<AxisConfig>();
			AccessLevels = new List<AxisLevelsDoor>();
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        /// <summary>
        /// Pairs with the DoorController object below; setting one does not change the other.
        /// </summary>
        public virtual System.Guid? Controller { get; set; }

        public virtual System.Guid? Reader { get; set; }

        public virtual System.Guid? Contact { get; set; }

        public virtual System.Guid? Rex { get; set; }

        public virtual System.Guid? Strike { get; set; }

        public virtual System.Nullable<int> ID { get; set; }

        public virtual System.Guid? ReaderBeeper { get; set; }

        public virtual System.Guid? ReaderLedSingle { get; set; }

        public virtual System.Guid? ReaderTampering { get; set; }

        public virtual string HomePage { get; set; }

        public virtual string AlarmText { get; set; }

        public virtual string AlarmMedia { get; set; }

        public virtual int SecLevel { get; set; }

        public virtual int Priority { get; set; }

        public virtual int HostMacro { get; set; }

        public virtual int Camera { get; set; }

        public virtual int LocalAlarm { get; set; }

        public virtual int NoLoadAlarmPage { get; set; }

        /// <summary>
        /// These seven Guid fields extend the first point set, and each has its own navigation
        /// below, such as ReaderOut with DoorReaderOut.
        /// </summary>
        public virtual System.Guid? ReaderOutLedSingle { get; set; }

        public virtual System.Guid? ReaderOutBeeper { get; set; }

        public virtual System.Guid? ContactSecondary { get; set; }

        public virtual System.Guid? ReaderOut { get; set; }

        public virtual System.Guid? StrikeSecondary { get; set; }

        public virtual System.Guid? RexSecondary { get; set; }

        public virtual System.Guid? ReaderOutTampering { get; set; }

        public virtual int ExcludeFromAlarm { get; set; }

        public virtual int NoLoadHomePage { get; set; }

        #endregion
        #region Foreign Key Properties

        		#endregion
		#region Navigation Properties

        /// <summary>
        /// Each AxisIoInfo navigation is independent: two may point at the same object, and none is
        /// checked against this door's Controller.
        /// </summary>
        public virtual AxisIoInfo DoorContact
        {
            get; set;
        }

        public virtual AxisIoInfo DoorReader
        {
            get; set;
        }

        /// <summary>
        /// Named AxisIoInfo_Rex, unlike the Door-prefixed names of its siblings, so code that looks
        /// it up by name must use this spelling.
        /// </summary>
        public virtual AxisIoInfo AxisIoInfo_Rex
        {
            get; set;
        }

        public virtual AxisIoInfo DoorStrike
        {
            get; set;
        }

        public virtual AxisController DoorController
        {
            get; set;
        }

        public virtual IList<AxisConfig> Configurations
        {
            get; set;
        }

        /// <summary>
        /// Each AxisLevelsDoor in this list carries its own Door object and DoorKey Guid, which
        /// this class does not set.
        /// </summary>
        public virtual IList<AxisLevelsDoor> AccessLevels
        {
            get; set;
        }

        public virtual AxisIoInfo DoorReaderTampering
        {
            get; set;
        }

        public virtual AxisIoInfo DoorReaderLedSingle
        {
            get; set;
        }

        public virtual AxisIoInfo DoorReaderBeeper
        {
            get; set;
        }

        public virtual AxisIoInfo DoorStrikeSecondary
        {
            get; set;
        }

        public virtual AxisIoInfo DoorRexSecondary
        {
            get; set;
        }

        public virtual AxisIoInfo DoorReaderOutTampering
        {
            get; set;
        }

        public virtual AxisIoInfo DoorReaderOutLedSingle
        {
            get; set;
        }

        public virtual AxisIoInfo DoorReaderOutBeeper
        {
            get; set;
        }

        public virtual AxisIoInfo DoorReaderOut
        {
            get; set;
        }

        public virtual AxisIoInfo DoorContactSecondary
        {
            get; set;
        }


		#endregion
    }
}
