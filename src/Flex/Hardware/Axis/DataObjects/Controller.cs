/*
 * Plain settings objects describe one controller: the top-level class holds its identity and
 * options, and groups its connection details and clock settings into two child objects. Every
 * value-type property is nullable and every property is virtual, so any setting can be left unset.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Flex.Hardware.DataObjects.Enumerations;
using tblPanel = Flex.EntityFrameworkCore.Controller;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// DRARAVAN Client Hardware Controller DataObject
    /// </summary>
    public class Controller
    {
        public virtual int? Site { get; set; }
        public virtual int? UniqueKey { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual bool? UseFacilityCodes { get; set; }
        public virtual int? HostMacro { get; set; }
        public virtual string HomePage { get; set; }
        public virtual IEnumerable<int> CardFormats { get; set; }
        /// <summary>
        /// No constructor creates Communication or Time, so both start null; code reading a child
        /// value such as Time.TimeZone must check the parent first.
        /// </summary>
        public virtual ControllerCommunication Communication { get; set; }
        public virtual ControllerTime Time { get; set; }
    }

    public class ControllerTime
    {
        public virtual int? TimeScheduleSet { get; set; }
        public virtual int? HolidaySet { get; set; }
        public virtual string TimeZone { get; set; }
        public virtual bool? DaylightSaving { get; set; }
        public virtual DataObjects.Enumerations.TimeSetBy? TimeSetBy { get; set; }
        public virtual string TimeServer { get; set; }
    }

    public class ControllerCommunication
    {
        public virtual string Address { get; set; }
        public virtual string Username { get; set; }
        public virtual string Password { get; set; }
    }
}
