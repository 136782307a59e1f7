using System.Collections.Generic;

namespace Flex.Hardware.DataObjects
{
    /// <summary>
    /// The Access Level Group Time Schedule model
    /// </summary>
    public class TimeScheduleSet
    {
        /// <summary>
        /// A model with a Description, a UniqueKey and a Default flag.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Unlike TimeSchedule.Intervals, this list has no initializer and starts null.
        /// </summary>
        public List<TimeSchedule> TimeSchedules { get; set; }

        public System.Guid UniqueKey { get; set; }

        public bool Default { get; set; }           
    }
}
