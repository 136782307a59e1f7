/*
 * Holds sixteen nullable integer settings, PRI0 through PRI15. Each one is tagged with a setting
 * name of the form AG_BLINK_TROUBLE_PRIn, a default of 1 and an integer value converter.
 * PrepareFlexJsonSerialize stores another BlinkTrouble as a baseline. Each ShouldSerialize method
 * compares its property against that baseline and returns false only when the baseline value is
 * non-null and equal. With no baseline stored, all sixteen methods return true, so the baseline
 * must be supplied before serialization to limit what is written.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Helpers.Settings;
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station
{
    public class BlinkTrouble : IJsonSerialize<BlinkTrouble>
    {
        /// <summary>
        /// Baseline reference shared by all sixteen ShouldSerialize methods. It is null until
        /// PrepareFlexJsonSerialize receives a non-null argument.
        /// </summary>
        private BlinkTrouble _other;

        /// <summary>
        /// Hidden from editor completion by the attribute. It records the baseline and changes none
        /// of the PRI values.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(BlinkTrouble other)
        {
            // Null input is ignored rather than clearing the baseline, so a baseline stored by an
            // earlier call keeps applying.
            if (other == null)
            {
                return;
            }
            _other = other;
        }

        /// <summary>
        /// The default here is 1, where the matching AG_BLINK_CLEAR settings use 0. Like every PRI
        /// property, it starts as null when not set.
        /// </summary>
        [Station(Name = "AG_BLINK_TROUBLE_PRI0", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI0 { get; set; }

        /// <summary>
        /// Reports whether PRI0 should be written. A missing baseline value, or a value different
        /// from it, gives true. Example: PRI0 = 1 with baseline 1 gives false and is skipped. PRI0
        /// = 2 with baseline 1 gives true. PRI0 = null with baseline 1 also gives true, since null
        /// != 1 under lifted comparison.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI0()
        {
            // The ?. operators return null instead of throwing when no baseline is stored.
            return _other?.PRI0 == null || PRI0 != _other?.PRI0;    
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI1", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI1 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI1()
        {
            return _other?.PRI1 == null || PRI1 != _other?.PRI1;
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI2", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI2 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI2()
        {
            return _other?.PRI2 == null || PRI2 != _other?.PRI2;    
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI3", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI3 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI3()
        {
            return _other?.PRI3 == null || PRI3 != _other?.PRI3;
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI4", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI4 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI4()
        {
            return _other?.PRI4 == null || PRI4 != _other?.PRI4;    
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI5", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI5 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI5()
        {
            return _other?.PRI5 == null || PRI5 != _other?.PRI5;
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI6", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI6 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI6()
        {
            return _other?.PRI6 == null || PRI6 != _other?.PRI6;    
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI7", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI7 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI7()
        {
            return _other?.PRI7 == null || PRI7 != _other?.PRI7;
        }

        /// <summary>
        /// PRI8 through PRI15 repeat the PRI0 check unchanged, each reading its own property on the
        /// baseline.
        /// </summary>
        [Station(Name = "AG_BLINK_TROUBLE_PRI8", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI8 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI8()
        {
            return _other?.PRI8 == null || PRI8 != _other?.PRI8;    
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI9", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI9 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI9()
        {
            return _other?.PRI9 == null || PRI9 != _other?.PRI9;
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI10", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI10 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI10()
        {
            return _other?.PRI10 == null || PRI10 != _other?.PRI10;    
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI11", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI11 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI11()
        {
            return _other?.PRI11 == null || PRI11 != _other?.PRI11;
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI12", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI12 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI12()
        {
            return _other?.PRI12 == null || PRI12 != _other?.PRI12;    
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI13", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI13 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI13()
        {
            return _other?.PRI13 == null || PRI13 != _other?.PRI13;
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI14", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI14 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI14()
        {
            return _other?.PRI14 == null || PRI14 != _other?.PRI14;    
        }

        [Station(Name = "AG_BLINK_TROUBLE_PRI15", DefaultValue = 1, ValueConverter = typeof(IntValueConverter))]
        public int? PRI15 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI15()
        {
            // Final check. A null baseline value always yields true here, even when PRI15 itself
            // is also null.
            return _other?.PRI15 == null || PRI15 != _other?.PRI15;
        }
    }
}
