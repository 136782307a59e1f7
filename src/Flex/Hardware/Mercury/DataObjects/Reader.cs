using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;
using System.Xml.Serialization;

namespace Flex.Hardware.Mercury.DataObjects
{
    /// <summary>
    /// The mercury <c>Reader</c> data object. Represents a mercury Reader and its attributes.
    /// </summary>
    public class Reader
    {
        /// <summary>
        /// Gets or sets the address of this mercury Reader.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the Description of this mercury Reader.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the SubController Key of the mercury subcontroller this Reader is associated with.
        /// </summary>
        public Guid SubControllerKey { get; set; }

        /// <summary>
        /// Gets or sets the Controllerkey for this mercury Reader.
        /// </summary>
        public Guid ControllerKey { get; set; }

        /// <summary>
        /// Gets or sets the unique key of this mercury Reader.
        /// </summary>
        public Guid UniqueKey { get; set; }
    }
}
