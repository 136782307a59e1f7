/*
 * Station settings holder with sixteen nullable integer slots, PRI0 through PRI15, and no logic of
 * its own.
 */
namespace Flex.Client.DataObjects.Settings.Station
{
    public class ForegroundClear
    {
        /// <summary>
        /// Each slot is int?, so a value that was never set stays null and is not read as zero.
        /// </summary>
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI9 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }
}
