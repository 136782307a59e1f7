/*
 * Holds sixteen nullable integer station settings whose Station attributes default to
 * SettingsConstants.Rgb254x255x128. During Newtonsoft.Json serialization, each value is written
 * only if it differs from a stored baseline object. PrepareFlexJsonSerialize stores that baseline,
 * and the sixteen ShouldSerialize methods each read it to decide on one property. The baseline
 * must be supplied before serialization for this filtering to take effect; without it, all sixteen
 * properties are written.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.DataObjects.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station
{
    /// <summary>
    /// Same diff-based pattern as the other per-priority setting groups, with its baseline typed as
    /// BackgroundTrouble through IJsonSerialize.
    /// </summary>
    public class BackgroundTrouble : Flex.API.Helpers.Settings.IJsonSerialize<BackgroundTrouble>
    {
        /// <summary>
        /// Holds a reference to the baseline rather than a snapshot of it, so changes made to that
        /// object after preparation still affect which properties are written.
        /// </summary>
        BackgroundTrouble _other = null;
        /// <summary>
        /// The object is not checked against this instance, so preparing with itself as the
        /// baseline makes every property whose value is non-null compare equal and be omitted.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] public void PrepareFlexJsonSerialize(BackgroundTrouble other)
        {
            // A null baseline is a no-op: it neither sets nor resets the stored reference.
            if (other is null) return;
            _other = other;
        } // PrepareFlexJsonSerialize

        /// <summary>
        /// Lifted nullable comparison decides the case. For example, if the baseline PRI0 is 3 and
        /// this PRI0 is null, then null != 3 is true and PRI0 is written as null. If both are 3,
        /// PRI0 is left out. The null-conditional operator also makes a missing baseline evaluate
        /// to null, which forces the property to be written.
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
        /// Each of these sixteen methods must keep the exact name ShouldSerialize plus its property
        /// name for Newtonsoft.Json to find it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializePRI15() => _other?.PRI15 == null || PRI15 != _other.PRI15;

        /// <summary>
        /// The default comes from the SettingsConstants class imported through the Helpers
        /// namespace, and it is only metadata on the attribute. The property is still initialized
        /// to null, so the default is not applied by this class.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI0", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI0 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI1", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI1 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI2", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI2 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI3", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI3 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI4", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI4 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI5", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI5 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI6", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI6 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI7", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI7 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI8", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI8 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI9", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI9 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI10", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI10 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI11", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI11 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI12", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI12 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI13", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI13 { get; set; } = null;

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI14", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI14 { get; set; } = null;

        /// <summary>
        /// Final property of the group. It follows the same rules as PRI0 to PRI14: it is null
        /// until set, and it is filtered by ShouldSerializePRI15 against the prepared baseline.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_BG_TROUBLE_PRI15", DefaultValue = SettingsConstants.Rgb254x255x128)]
        public int? PRI15 { get; set; } = null;
    } // class BackgroundTrouble
} // namespace Flex.API.DataObjects.Settings.Station
