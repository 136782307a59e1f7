/*
 * Holds nullable Min, Max and Auto values; nothing here checks that Min is not above Max.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class IssueCode
    {
        public int? Min { get; set; }
        public int? Max { get; set; }
        public bool? Auto { get; set; }
    }
}
