/*
 * Holds five nullable text strings numbered one to five, stored as assigned with no validation.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class ManagerText
    {
        public string? Text1 { get; set; }
        public string? Text2 { get; set; }
        public string? Text3 { get; set; }
        public string? Text4 { get; set; }
        public string? Text5 { get; set; }
    }
}
