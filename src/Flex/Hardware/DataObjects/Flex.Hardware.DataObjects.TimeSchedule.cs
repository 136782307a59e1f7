/*
 * Describes a time schedule by its description, mode, Set key, host macro and threat manager
 * numbers, and its list of intervals.
 */
using Flex.Hardware.DataObjects.Enumerations;
using System;
using System.Collections.Generic;

namespace Flex.Hardware.DataObjects
{
    /// <summary>
    /// Server class for the Time Schedule
    /// </summary>
    public class TimeSchedule
    {
        public string Description { get; set; }

        public int HostMacro { get; set; }

        public TimeScheduleMode Mode { get; set; }

        public Guid Set { get; set; }

        public int ThreatManager { get; set; }

        public Guid UniqueKey { get; set; }

        /// <summary>
        /// Starts as an empty list, so intervals can be added without a null check.
        /// </summary>
        public List<TimeScheduleInterval> Intervals { get; set; } = new();
    }
}
