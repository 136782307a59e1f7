namespace Flex.Hardware.Mercury.DataObjects
{
    /// <summary>
    /// The mercury <c>Driver</c> data object. Represents a mercury Driver and its attributes.
    /// </summary>
    public class Driver
    {
        /// <summary>
        /// Gets or sets address of this mercury driver.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets description of this mercury driver.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the disabled status of this mercury driver.
        /// </summary>
        public bool Disabled { get; set; }

        /// <summary>
        /// Gets or sets the name of this mercury driver.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the unique key of this mercury driver.
        /// </summary>
        public Guid UniqueKey { get; set; }
    }
}
