/*
 * Station settings holder with the same sixteen nullable slots, PRI0 through PRI15, as
 * ForegroundClear, and no logic.
 */
namespace Flex.Client.DataObjects.Settings.Station
{
    public class ForegroundTrouble
    {
        /// <summary>
        /// Being nullable, each slot can stay unset independently; a null slot is not the same as
        /// an explicit zero.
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
