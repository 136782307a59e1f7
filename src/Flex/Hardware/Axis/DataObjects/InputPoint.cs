/*
 * Describes one input point: text fields for its naming and placement, an optional timeout, a
 * type, and a child object holding four optional supervision values.
 */
using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// Software driver input point.
    /// </summary>
    public class InputPoint
    {
        public string Action { get; set; }

        public string Area { get; set; }

        public string Description { get; set; }

        public string Location { get; set; }

        public string Name { get; set; }

        public TimeSpan? Timeout { get; set; }

        /// <summary>
        /// Tamper is not created here, so it stays null until a caller sets it.
        /// </summary>
        public InputTamper Tamper { get; set; }

        public Enumerations.InputTypeWithSupervision Type { get; set; }
    }

    public class InputTamper
    {
        public int? SupervisedCut { get; set; }
        public int? SupervisedShort { get; set; }
        public int? SupervisedHigh { get; set; }
        public int? SupervisedLow { get; set; }
    }
}
