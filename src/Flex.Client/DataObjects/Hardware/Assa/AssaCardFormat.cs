/*
 * Plain record of a card format: its id, description, largest card and facility values, and a
 * default facility code.
 */
namespace Flex.Client.DataObjects.Hardware.Assa
{
    public class AssaCardFormat
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public long MaxCardValue { get; set; }
        public int MaxFacilityValue { get; set; }
        public int DefaultFacilityCode { get; set;}
    }
}
