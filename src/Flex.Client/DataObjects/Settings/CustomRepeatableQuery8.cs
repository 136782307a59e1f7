/*
 * Holds four numbered groups of Displayed, Field and FieldType values that share a suffix, plus
 * FieldQuantity and Name. All of them are nullable, and nothing here checks that FieldQuantity
 * matches how many slots are filled.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class CustomRepeatableQuery8
    {
        public string? Displayed1 { get; set; }
        public string? Displayed2 { get; set; }
        public string? Displayed3 { get; set; }
        public string? Displayed4 { get; set; }
        public string? Field1 { get; set; }
        public string? Field2 { get; set; }
        public string? Field3 { get; set; }
        public string? Field4 { get; set; }
        /// <summary>
        /// FieldType values are plain integers, and this class defines no meaning for them.
        /// </summary>
        public int? FieldType1 { get; set; }
        public int? FieldType2 { get; set; }
        public int? FieldType3 { get; set; }
        public int? FieldType4 { get; set; }
        public int? FieldQuantity { get; set; }
        public string? Name { get; set; }
    }
}
