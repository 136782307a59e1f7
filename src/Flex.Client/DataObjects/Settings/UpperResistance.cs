/*
 * Stores sixteen nullable integer upper-resistance settings in two rows of eight, Value0_1 to
 * Value0_8 and Value1_1 to Value1_8; null marks a slot not set.
 */
#region Using Directives


#endregion Using Directives

namespace Flex.Client.DataObjects.Settings
{
    public class UpperResistance
    {
        public int? Value0_1 { get; set; }
        public int? Value0_2 { get; set; }
        public int? Value0_3 { get; set; }
        public int? Value0_4 { get; set; }
        public int? Value0_5 { get; set; }
        public int? Value0_6 { get; set; }
        public int? Value0_7 { get; set; }
        public int? Value0_8 { get; set; }

        /// <summary>
        /// Second row mirrors the first with suffixes 1 to 8; no range is enforced on any value.
        /// </summary>
        public int? Value1_1 { get; set; }
        public int? Value1_2 { get; set; }
        public int? Value1_3 { get; set; }
        public int? Value1_4 { get; set; }
        public int? Value1_5 { get; set; }
        public int? Value1_6 { get; set; }
        public int? Value1_7 { get; set; }
        public int? Value1_8 { get; set; }
    }
}
