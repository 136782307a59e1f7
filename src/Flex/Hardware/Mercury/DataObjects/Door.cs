using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;
using System.Xml.Serialization;

namespace Flex.Hardware.Mercury.DataObjects
{
    /// <summary>
    /// The mercury <c>Door</c> data object. Represents a mercury door and what it contains.
    /// </summary>
    public class Door
    {
        /// <summary>
        /// Gets or sets the address of this mercury door.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the Description of this mercury door.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the Name of this mercury door.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the controller key for this mercury door.
        /// </summary>
        public Guid ControllerKey { get; set; }

        /// <summary>
        /// Gets or sets the unique key of this mercury door.
        /// </summary>
        public Guid UniqueKey { get; set; }

        /// <summary>
        /// Gets or sets the mercury driver <c>Guid</c> that this <c>Door</c> is associated with.
        /// </summary>
        public Guid Driver { get; set; }

        /// <summary>
        /// Gets or sets a list of <see cref="InputPoint"/>s associated with this mercury door.
        /// </summary>
        public List<InputPoint> InputPoints { get; set; }

        /// <summary>
        /// Gets or sets a list of <see cref="OutputPoint"/>s associated with this mercury door.
        /// </summary>
        public List<OutputPoint> OutputPoints { get; set; }

        /// <summary>
        /// Gets or set a list of <see cref="Reader"/>s associated with this mercury door.
        /// </summary>
        public List<Reader> Readers { get; set; }

        /// <summary>
        /// Gets or sets SourceSystem of this mercury Item as type <see cref="SourceSystem"/>.
        /// </summary>
        public SourceSystem SourceSystem { get; set; }
    }
}
