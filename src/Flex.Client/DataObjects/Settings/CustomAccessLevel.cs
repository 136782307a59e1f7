/*
 * Holds five string labels, LevelType0 to LevelType4, that start as null and are stored exactly as
 * assigned.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class CustomAccessLevel
    {
        public string LevelType0 { get; set; }
        public string LevelType1 { get; set; }
        public string LevelType2 { get; set; }
        public string LevelType3 { get; set; }
        public string LevelType4 { get; set; }
    }
}
