/*
 * Holds sixteen nullable integer station settings and, through Newtonsoft.Json's
 * ShouldSerialize{Name} convention, writes only the values that differ from a baseline object. A
 * caller passes the baseline to PrepareFlexJsonSerialize before serializing, and each
 * ShouldSerialize method compares one property against that baseline. If no baseline was set,
 * every property is written. Each property carries a Station attribute that gives its setting
 * name, an IntValueConverter and a default of -1, but the property itself starts as null.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station
{
    /// <summary>
    /// The baseline passed in through the interface is another BackgroundClear, so the
    /// property-by-property comparison is always between two objects of this type.
    /// </summary>
    public class BackgroundClear : Flex.API.Helpers.Settings.IJsonSerialize<BackgroundClear>
    {
        /// <summary>
        /// Baseline used by the ShouldSerialize methods. It stays null until a non-null object is
        /// prepared, and while it is null every property is serialized.
        /// </summary>
        BackgroundClear _other = null;
        /// <summary>
        /// Hidden from IntelliSense by EditorBrowsable(Never). Call it before serialization begins,
        /// because Newtonsoft.Json calls the ShouldSerialize methods during serialization and reads
        /// whatever baseline is stored at that moment.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] public void PrepareFlexJsonSerialize(BackgroundClear other)
        {
            // A null argument is ignored, so any baseline set by an earlier call stays in place
            // rather than being cleared.
            if (other is null) return;
            _other = other;
        } // PrepareFlexJsonSerialize

        /// <summary>
        /// A property is written when the baseline lacks a value or the two values differ. For
        /// example, with a baseline PRI0 of 4 and this PRI0 of 4, both tests are false and PRI0 is
        /// omitted. With this PRI0 set to 7, the values differ and it is written. If the baseline
        /// PRI0 is null, PRI0 is written whatever its own value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI0() => _other?.PRI0 == null || PRI0 != _other.PRI0;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI1() => _other?.PRI1 == null || PRI1 != _other.PRI1;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI2() => _other?.PRI2 == null || PRI2 != _other.PRI2;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI3() => _other?.PRI3 == null || PRI3 != _other.PRI3;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI4() => _other?.PRI4 == null || PRI4 != _other.PRI4;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI5() => _other?.PRI5 == null || PRI5 != _other.PRI5;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI6() => _other?.PRI6 == null || PRI6 != _other.PRI6;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI7() => _other?.PRI7 == null || PRI7 != _other.PRI7;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI8() => _other?.PRI8 == null || PRI8 != _other.PRI8;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI9() => _other?.PRI9 == null || PRI9 != _other.PRI9;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI10() => _other?.PRI10 == null || PRI10 != _other.PRI10;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI11() => _other?.PRI11 == null || PRI11 != _other.PRI11;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI12() => _other?.PRI12 == null || PRI12 != _other.PRI12;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI13() => _other?.PRI13 == null || PRI13 != _other.PRI13;
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI14() => _other?.PRI14 == null || PRI14 != _other.PRI14;
        /// <summary>
        /// Newtonsoft.Json pairs these methods with properties by name alone, so renaming a PRI
        /// property without renaming its method silently turns the filtering off for that property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI15() => _other?.PRI15 == null || PRI15 != _other.PRI15;

        /// <summary>
        /// Starting as null means an unset property never equals a non-null baseline value, so it
        /// is written (as null) whenever the baseline holds a value.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI0", DefaultValue = -1)]
        public int? PRI0 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI1", DefaultValue = -1)]
        public int? PRI1 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI2", DefaultValue = -1)]
        public int? PRI2 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI3", DefaultValue = -1)]
        public int? PRI3 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI4", DefaultValue = -1)]
        public int? PRI4 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI5", DefaultValue = -1)]
        public int? PRI5 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI6", DefaultValue = -1)]
        public int? PRI6 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI7", DefaultValue = -1)]
        public int? PRI7 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI8", DefaultValue = -1)]
        public int? PRI8 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI9", DefaultValue = -1)]
        public int? PRI9 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI10", DefaultValue = -1)]
        public int? PRI10 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI11", DefaultValue = -1)]
        public int? PRI11 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI12", DefaultValue = -1)]
        public int? PRI12 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI13", DefaultValue = -1)]
        public int? PRI13 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI14", DefaultValue = -1)]
        public int? PRI14 { get; set; } = null;

        /// <summary>
        /// The last of the sixteen settings. A new setting needs both a Station-tagged property and
        /// a matching ShouldSerialize method, or it will always be serialized.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_CLEAR_PRI15", DefaultValue = -1)]
        public int? PRI15 { get; set; } = null;
    } // class BackgroundClear
} // namespace Flex.API.DataObjects.Settings.Station
