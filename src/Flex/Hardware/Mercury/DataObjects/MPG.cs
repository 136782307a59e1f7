namespace Flex.Hardware.Mercury.DataObjects
{
    /// <summary>
    /// The mercury <c>MPG</c> dataobject. Represents a mercury MPG and its attributes.
    /// </summary>
    public class MPG
    {
        /// <summary>
        /// Gets or sets the unique key of this mercury MPG.
        /// </summary>
        public Guid UniqueKey { get; set; }

        /// <summary>
        /// Gets or sets the mercury driver this MPG is associated with.
        /// </summary>
        public int Driver { get; set; }

        /// <summary>
        /// Gets or set this MPG's mercury controller.
        /// </summary>
        public Guid ControllerKey { get; set; }

        /// <summary>
        /// Gets or set the description of this MPG.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets this MPG's mercury id number.
        /// </summary>
        public int MPGID { get; set; }

        /// <summary>
        /// Gets or set this MPG's mercury number.
        /// </summary>
        public int MPGNumber { get; set; }

        /// <summary>
        /// Gets or sets a list of <see cref="MPGDetail"/>s.
        /// </summary>
        public List<MPGDetail> MPGDetails { get; set; }
    }
}
