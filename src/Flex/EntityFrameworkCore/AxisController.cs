/*
 * Describes one controller: connection details as strings, time schedule and holiday set numbers,
 * time settings and display options. It also holds lists of its doors, peripherals, action rules
 * and card formats, plus a TimeScheduleSet object. AxisDoor, AxisIoInfo and AxisActionRule each
 * carry a Controller Guid of their own, which this class neither fills nor compares.
 */
using System;
using System.Collections.Generic;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AxisController class, for Controller
    ///</summary>
    public class AxisController
    {
        /// <summary>
        /// HostMacro starts at 0 and all four lists start empty, so a new controller can be filled
        /// without null checks.
        /// </summary>
        public AxisController()
		{
			this.HostMacro = 0;
             Doors = new List<AxisDoor>();
			Peripherals = new List<AxisIoInfo>();
			ActionRules = new List<AxisActionRule>();
			CardFormats = new List<AxisControllerCardFormat>();
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual string Token { get; set; }

        public virtual string DeviceUuid { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        public virtual string Address { get; set; }

        public virtual string Username { get; set; }

        public virtual string Password { get; set; }

        public virtual int? TimeScheduleSet { get; set; }

        public virtual int? HolidaySet { get; set; }

        public virtual string TimeZone { get; set; }

        public virtual bool? DayLightSavings { get; set; }

        public virtual int? TimeSetBy { get; set; }

        public virtual string TimeServer { get; set; }

        public virtual System.Nullable<int> ID { get; set; }

        public virtual DateTime? LastEvent { get; set; }

        public virtual bool? UseFacilityCodes { get; set; }

        public virtual string HomePage { get; set; }

        public virtual int HostMacro { get; set; }

        public virtual int? PanelType { get; set; }

        #endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties

        public virtual IList<AxisDoor> Doors
        {
            get; set;
        }

        public virtual IList<AxisIoInfo> Peripherals
        {
            get; set;
        }

        /// <summary>
        /// Holds a TimeScheduleSet object that this class never ties to the TimeScheduleSet number
        /// above.
        /// </summary>
        public virtual TimeScheduleSet TimeScheduleSetRecord
        {
            get; set;
        }

        public virtual IList<AxisActionRule> ActionRules
        {
            get; set;
        }

        public virtual IList<AxisControllerCardFormat> CardFormats
        {
            get; set;
        }


		#endregion
    }
}
