using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.DataObjects.Enumerations;
using System.Xml.Serialization;

namespace Flex.Hardware.Mercury.DataObjects
{
    /// <summary>
    /// The mercury <c>SubController</c> dataobject. Represents a mercury SubController and its attributes.
    /// </summary>
    public class SubController
    {
        /// <summary>
        /// Gets or sets the address of this mercury SubController.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the Description of this mercury SubController.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the Controller type of this mercury SubController.
        /// </summary>
        public SubControllerType ControllerType { get; set; }

        /// <summary>
        /// Gets or sets the unique key of this mercury SubController.
        /// </summary>
        public Guid UniqueKey { get; set; }

        /// <summary>
        /// Gets or sets a list of <see cref="InputPoint"/>s associated with this mercury subcontroller.
        /// </summary>
        public List<InputPoint> InputPoints { get; set; }

        /// <summary>
        /// Gets or sets a list of <see cref="OutputPoint"/>s associated with this mercury subcontroller.
        /// </summary>
        public List<OutputPoint> OutputPoints { get; set; }

        /// <summary>
        /// Gets or set a list of <see cref="Reader"/>s associated with this mercury subcontroller.
        /// </summary>
        public List<Reader> Readers { get; set; }
    }
}
