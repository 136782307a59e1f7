namespace Flex.Hardware.Mercury.DataObjects
{
    /// <summary>
    /// The mercury <c>MPGDetail</c> data object. Represents a mercury MPG details and its attributes.
    /// </summary>
    public class MPGDetail
    {
        /// <summary>
        /// Gets or sets the MPG ID key of this mercury MPG.
        /// </summary>
        public int MPGID { get; set; }

        /// <summary>
        /// Gets or sets the Point number of this mercury MPG.
        /// </summary>
        public int PointNumber { get; set; }

        /// <summary>
        /// Gets or sets the Point type of this mercury MPG.
        /// </summary>
        public int PointType { get; set; }

        /// <summary>
        /// Gets or sets the associated MPG this mercury MPG.
        /// </summary>
        public MPG MPG { get; set; }
    }
}
