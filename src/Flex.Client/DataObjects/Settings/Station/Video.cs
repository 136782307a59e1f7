/*
 * Station settings holder with optional sizes, four window slots and a style number.
 */
namespace Flex.Client.DataObjects.Settings.Station
{
    public class Video
    {
        public int? Height { get; set; }
        public int? Width { get; set; }
        /// <summary>
        /// Window1 through Window4 are independent nullable slots.
        /// </summary>
        public int? Window1 { get; set; }
        public int? Window2 { get; set; }
        public int? Window3 { get; set; }
        public int? Window4 { get; set; }
        public int? VisualStyle { get; set; }
    }
}
