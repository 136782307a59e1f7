using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;
using System.Xml.Serialization;

namespace Flex.Hardware.Mercury.DataObjects
{
    /// <summary>
    /// The mercury <c>OutputPoint</c> data object. Represents a mercury OutputPoint and its attributes.
    /// </summary>
    public class OutputPoint
    {
        /// <summary>
        /// Gets or sets the address of this mercury Output point.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the Description of this mercury Output Point.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the SubController Key of the mercury subcontroller this Output point is associated with.
        /// </summary>
        public Guid SubControllerKey { get; set; }

        /// <summary>
        /// Gets or sets the Controllerkey for this mercury Output Point.
        /// </summary>
        public Guid ControllerKey { get; set; }

        /// <summary>
        /// Gets or sets the unique key of this mercury Output point.
        /// </summary>
        public Guid UniqueKey { get; set; }
    }
}
