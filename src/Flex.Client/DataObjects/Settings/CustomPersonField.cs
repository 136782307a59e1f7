/*
 * A plain string container with three Value slots and sixteen Field slots, all starting as null;
 * nothing here links a Value to a Field or checks the content of either.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class CustomPersonField
    {
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public string Value3 { get; set; }
        /// <summary>
        /// Field1 to Field16 are a numbered run kept apart from the three Value properties above,
        /// and any of them may be left null.
        /// </summary>
        public string Field1 { get; set; }
        public string Field2 { get; set; }
        public string Field3 { get; set; }
        public string Field4 { get; set; }
        public string Field5 { get; set; }
        public string Field6 { get; set; }
        public string Field7 { get; set; }
        public string Field8 { get; set; }
        public string Field9 { get; set; }
        public string Field10 { get; set; }
        public string Field11 { get; set; }
        public string Field12 { get; set; }
        public string Field13 { get; set; }
        public string Field14 { get; set; }
        public string Field15 { get; set; }
        public string Field16 { get; set; }
    }
}
