/*
 * Holds sixteen nullable integers named ValueR_C, with R from 0 to 1 and C from 1 to 8. For
 * example, Value1_3 is row 1, column 3. Each value stays null until it is set, and no range is
 * enforced.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class LowerResistance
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
        /// The second row of eight starts here and has the same column numbering as row 0.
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
