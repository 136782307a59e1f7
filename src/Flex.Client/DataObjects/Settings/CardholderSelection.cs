/*
 * Holds eight string slots named String1 to String8 that start as null, with no logic or
 * validation, so any slot may be null or empty.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class CardholderSelection
    {
        public string String1 { get; set; }
        public string String2 { get; set; }
        public string String3 { get; set; }
        public string String4 { get; set; }
        public string String5 { get; set; }
        public string String6 { get; set; }
        public string String7 { get; set; }
        public string String8 { get; set; }
    }
}
