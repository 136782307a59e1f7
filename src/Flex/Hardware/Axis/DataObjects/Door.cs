using System;
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// HardwareDriver Door Data Object
    /// </summary>
    public class Door
    {
        /// <summary>
        /// Gets or sets door address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the unique key.
        /// </summary>
        public Guid UniqueKey { get; set; }

        /// <summary>
        /// Records which system the door data came from.
        /// </summary>
        public SourceSystem SourceSystem { get; set; }
    }
}
