/*
 * Holds four nullable description strings numbered one to four, with no length or content rules
 * applied.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class HardwareDescription
    {
        public string? Description1 { get; set; }
        public string? Description2 { get; set; }
        public string? Description3 { get; set; }
        public string? Description4 { get; set; }
    }
}
