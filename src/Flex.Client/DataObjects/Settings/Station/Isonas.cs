/*
 * Station settings holder with three optional integers: Door, Duration and DurationType.
 */
namespace Flex.Client.DataObjects.Settings.Station
{
    public class Isonas
    {
        public int? Door { get; set; }
        public int? Duration { get; set; }
        public int? DurationType { get; set; }
    }
}
