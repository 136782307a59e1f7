/*
 * Holds five nullable description strings numbered one to five, stored as assigned without any
 * checks.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class ManagerDescription
    {
        public string? Description1 { get; set; }
        public string? Description2 { get; set; }
        public string? Description3 { get; set; }
        public string? Description4 { get; set; }
        public string? Description5 { get; set; }
    }
}
