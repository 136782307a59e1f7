/*
 * Station settings holder with five optional integer tooltip slots and three colour values.
 */
namespace Flex.Client.DataObjects.Settings.Station
{
    public class ToolTip
    {
        public int? ToolTip1 { get; set; }
        public int? ToolTip2 { get; set; }
        public int? ToolTip3 { get; set; }
        public int? ToolTip4 { get; set; }
        public int? ToolTip5 { get; set; }
        /// <summary>
        /// The three colour values are plain strings, so nothing here checks their format.
        /// </summary>
        public string HeadingsColor { get; set; }
        public string LabelColor { get; set; }
        public string ValuesColor { get; set; }
    }
}
