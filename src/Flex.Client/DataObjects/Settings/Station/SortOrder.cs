/*
 * Station settings holder for three optional integers, Order1 through Order3, with no logic.
 */
namespace Flex.Client.DataObjects.Settings.Station
{
    public class SortOrder
    {
        public int? Order1 { get; set; }
        public int? Order2 { get; set; }
        public int? Order3 { get; set; }
    }
}
