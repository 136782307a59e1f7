using Flex.Hardware.DataObjects;
using System.Xml.Serialization;

namespace Flex.Hardware.Mercury.DataObjects
{
    /// <summary>
    /// The mercury <c>FloorGroup</c> data object. Represents a mercury FloorGroup and what it contains.
    /// </summary>
    public class FloorGroup
    {
        /// <summary>
        /// Gets or sets the address of this mercury floor group.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the Description of this mercury floor group.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the unique key of this mercury floor group.
        /// </summary>
        public Guid UniqueKey { get; set; }

        /// <summary>
        /// Gets or sets the Controllerkey for this mercury floor group.
        /// </summary>
        public Guid ControllerKey { get; set; }
    }
}
