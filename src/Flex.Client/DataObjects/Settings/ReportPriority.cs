/*
 * Holds sixteen nullable integer priorities in two groups of eight, named PriorityG_N with G equal
 * to 0 or 1 and N from 1 to 8. For example, Priority0_5 is group 0, slot 5.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class ReportPriority
    {
        public int? Priority0_1 { get; set; }
        public int? Priority0_2 { get; set; }
        public int? Priority0_3 { get; set; }
        public int? Priority0_4 { get; set; }
        public int? Priority0_5 { get; set; }
        public int? Priority0_6 { get; set; }
        public int? Priority0_7 { get; set; }
        public int? Priority0_8 { get; set; }
        /// <summary>
        /// Group 1 starts here and uses the same eight slot numbers as group 0.
        /// </summary>
        public int? Priority1_1 { get; set; }
        public int? Priority1_2 { get; set; }
        public int? Priority1_3 { get; set; }
        public int? Priority1_4 { get; set; }
        public int? Priority1_5 { get; set; }
        public int? Priority1_6 { get; set; }
        public int? Priority1_7 { get; set; }
        public int? Priority1_8 { get; set; }
    }
}
