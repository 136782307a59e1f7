/*
 * Holds sixteen nullable integer settings, PRI0 through PRI15. Each one is tagged with a setting
 * name of the form AG_BLINK_CLEAR_PRIn, a default of 0 and an integer value converter. A caller
 * can pass a second BlinkClear to PrepareFlexJsonSerialize as a comparison. The instance keeps
 * that reference, and each ShouldSerialize method then reports whether its property differs from
 * the stored one. Until a comparison object is given, every ShouldSerialize method returns true,
 * so all sixteen properties are treated as to be written. The comparison therefore has to be set
 * before serialization to have any effect.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Helpers.Settings;
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station
{
    public class BlinkClear : IJsonSerialize<BlinkClear>
    {
        /// <summary>
        /// Comparison instance that links PrepareFlexJsonSerialize to the ShouldSerialize methods.
        /// It is null on a new object, which makes every property count as changed.
        /// </summary>
        private BlinkClear _other;

        /// <summary>
        /// Marked never-browsable so editor completion hides it. It only stores the comparison
        /// object that the ShouldSerialize methods read later.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(BlinkClear other)
        {
            // A null argument returns early and keeps any comparison object set by an earlier
            // call, so passing null does not reset the comparison.
            if (other == null)
            {
                return;
            }
            _other = other;
        }

        /// <summary>
        /// PRI0 and each property below use the same attribute pattern and differ only in the
        /// numeric suffix of the setting name. The property is null until assigned.
        /// </summary>
        [Station(Name = "AG_BLINK_CLEAR_PRI0", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI0 { get; set; }

        /// <summary>
        /// Returns true when there is no comparison value or the two values differ, so only a value
        /// equal to a non-null comparison is skipped. Example: PRI0 = 5 against 5 gives false. 5
        /// against null gives true, and null against 5 also gives true, because the lifted !=
        /// treats null and a number as unequal.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI0()
        {
            // The null-conditional reads keep this from throwing while _other is still unset.
            return _other?.PRI0 == null || PRI0 != _other?.PRI0;    
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI1", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI1 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI1()
        {
            return _other?.PRI1 == null || PRI1 != _other?.PRI1;
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI2", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI2 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI2()
        {
            return _other?.PRI2 == null || PRI2 != _other?.PRI2;    
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI3", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI3 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI3()
        {
            return _other?.PRI3 == null || PRI3 != _other?.PRI3;
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI4", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI4 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI4()
        {
            return _other?.PRI4 == null || PRI4 != _other?.PRI4;    
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI5", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI5 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI5()
        {
            return _other?.PRI5 == null || PRI5 != _other?.PRI5;
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI6", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI6 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI6()
        {
            return _other?.PRI6 == null || PRI6 != _other?.PRI6;    
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI7", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI7 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI7()
        {
            return _other?.PRI7 == null || PRI7 != _other?.PRI7;
        }

        /// <summary>
        /// Each property is paired with a ShouldSerialize method whose name ends in that property's
        /// name. PRI8 follows the same rule as PRI0.
        /// </summary>
        [Station(Name = "AG_BLINK_CLEAR_PRI8", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI8 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI8()
        {
            return _other?.PRI8 == null || PRI8 != _other?.PRI8;    
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI9", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI9 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI9()
        {
            return _other?.PRI9 == null || PRI9 != _other?.PRI9;
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI10", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI10 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI10()
        {
            return _other?.PRI10 == null || PRI10 != _other?.PRI10;    
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI11", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI11 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI11()
        {
            return _other?.PRI11 == null || PRI11 != _other?.PRI11;
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI12", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI12 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI12()
        {
            return _other?.PRI12 == null || PRI12 != _other?.PRI12;    
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI13", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI13 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI13()
        {
            return _other?.PRI13 == null || PRI13 != _other?.PRI13;
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI14", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI14 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI14()
        {
            return _other?.PRI14 == null || PRI14 != _other?.PRI14;    
        }

        [Station(Name = "AG_BLINK_CLEAR_PRI15", DefaultValue = 0, ValueConverter = typeof(IntValueConverter))]
        public int? PRI15 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI15()
        {
            // Last of the sixteen checks. When both PRI15 values are null the result is still
            // true, because the comparison value is null.
            return _other?.PRI15 == null || PRI15 != _other?.PRI15;
        }
    }
}
