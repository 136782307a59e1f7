/*
 * Stores sixteen nullable integer status-code settings in two rows of eight, Code0_1 to Code0_8
 * and Code1_1 to Code1_8; a null slot means unset, not zero.
 */
#region Using Directives


#endregion Using Directives

namespace Flex.Client.DataObjects.Settings
{
    public class StatusCode
    {
        public int? Code0_1 { get; set; }
        public int? Code0_2 { get; set; }
        public int? Code0_3 { get; set; }
        public int? Code0_4 { get; set; }
        public int? Code0_5 { get; set; }
        public int? Code0_6 { get; set; }
        public int? Code0_7 { get; set; }
        public int? Code0_8 { get; set; }

        /// <summary>
        /// Second row uses the same one-based suffixes 1 to 8 as the first.
        /// </summary>
        public int? Code1_1 { get; set; }
        public int? Code1_2 { get; set; }
        public int? Code1_3 { get; set; }
        public int? Code1_4 { get; set; }
        public int? Code1_5 { get; set; }
        public int? Code1_6 { get; set; }
        public int? Code1_7 { get; set; }
        public int? Code1_8 { get; set; }
    }
}
