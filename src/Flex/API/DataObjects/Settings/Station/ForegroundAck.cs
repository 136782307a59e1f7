/*
 * Holds sixteen nullable integer station settings, PRI0 to PRI15, each tied by its Station
 * attribute to a stored setting name, a converter and a shared default. It supports diff-style
 * serialization: PrepareFlexJsonSerialize records a baseline instance, and each ShouldSerialize
 * method compares one property with that baseline so that unchanged values can be left out. With
 * no baseline, every property counts as changed. The baseline has to be set before serialization
 * runs, because the checks read _other at the moment they are called.
 */
using Flex.API.Helpers.Settings;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using System.ComponentModel;
using Flex.API.DataObjects.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station
{
    /// <summary>
    /// Implements IJsonSerialize for its own type, so the baseline is another ForegroundAck whose
    /// properties are compared one to one.
    /// </summary>
    public class ForegroundAck : IJsonSerialize<ForegroundAck>
    {
        #region IJsonSerialize implementation

        /// <summary>
        /// Baseline read by every ShouldSerialize method; it stays null until a non-null instance
        /// is passed in.
        /// </summary>
        private ForegroundAck _other;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(ForegroundAck other)
        {
            // A null argument keeps any earlier baseline rather than clearing it, so passing null
            // never switches back to writing every property.
            if (other is null) return;
            _other = other;
        }

        /// <summary>
        /// True when there is no baseline, when the baseline's PRI0 is null, or when the two values
        /// differ. Example: baseline 5 and current 5 gives false, so PRI0 is left out; current 7 or
        /// current null against baseline 5 gives true. A null baseline value means the property is
        /// written even when this value is null too.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI0() => _other?.PRI0 is null || PRI0 != _other.PRI0;
        /// <summary>
        /// Each following method applies the PRI0 rule to one property; its name must be
        /// ShouldSerialize plus the exact property name for the naming convention to pair them.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI1() => _other?.PRI1 is null || PRI1 != _other.PRI1;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI2() => _other?.PRI2 is null || PRI2 != _other.PRI2;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI3() => _other?.PRI3 is null || PRI3 != _other.PRI3;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI4() => _other?.PRI4 is null || PRI4 != _other.PRI4;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI5() => _other?.PRI5 is null || PRI5 != _other.PRI5;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI6() => _other?.PRI6 is null || PRI6 != _other.PRI6;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI7() => _other?.PRI7 is null || PRI7 != _other.PRI7;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI8() => _other?.PRI8 is null || PRI8 != _other.PRI8;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI9() => _other?.PRI9 is null || PRI9 != _other.PRI9;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI10() => _other?.PRI10 is null || PRI10 != _other.PRI10;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI11() => _other?.PRI11 is null || PRI11 != _other.PRI11;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI12() => _other?.PRI12 is null || PRI12 != _other.PRI12;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI13() => _other?.PRI13 is null || PRI13 != _other.PRI13;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI14() => _other?.PRI14 is null || PRI14 != _other.PRI14;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI15() => _other?.PRI15 is null || PRI15 != _other.PRI15;
        #endregion

        /// <summary>
        /// Maps to the stored setting AG_FG_ACK_PRI0, converted by IntValueConverter, with the
        /// SettingsConstants.Rgb255x255x255 default; the other properties follow the same pattern
        /// with their own names.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI0", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI0 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI1", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI1 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI2", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI2 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI3", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI3 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI4", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI4 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI5", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI5 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI6", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI6 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI7", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI7 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI8", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI8 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI9", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI9 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI10", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI10 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI11", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI11 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI12", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI12 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI13", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI13 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI14", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI14 { get; set; }

        /// <summary>
        /// A property added after this one needs its own ShouldSerialize method, or it takes no
        /// part in the baseline comparison.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ACK_PRI15", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI15 { get; set; }
    }
}
