using Flex.Hardware.DataObjects;
using System.Xml.Serialization;

namespace Flex.Hardware.Mercury.DataObjects
{
    /// <summary>
    /// The mercury <c>InputPoint</c> data object. Represents a mercury InputPoint and its attributes.
    /// </summary>
    public class InputPoint
    {
        /// <summary>
        /// Gets or sets the address of this mercury Input point.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the Description of this mercury Input point.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the SubController Key of the mercury subcontroller this Input point is associated with.
        /// </summary>
        public Guid SubControllerKey { get; set; }

        /// <summary>
        /// Gets or sets the Controllerkey for this mercury Input Point.
        /// </summary>
        public Guid ControllerKey { get; set; }

        /// <summary>
        /// Gets or sets the unique key of this mercury Input point.
        /// </summary>
        public Guid UniqueKey { get; set; }
    }
}
