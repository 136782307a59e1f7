/*
 * Holds sixteen nullable integer station settings for the alarm foreground, each bound by its
 * Station attribute to a stored AG_FG_ALARM name, IntValueConverter and a shared default.
 * Serialization can be limited to changes: a baseline instance given to PrepareFlexJsonSerialize
 * is kept in _other, and each ShouldSerialize method checks one property against it. When no
 * baseline was given, every property is treated as changed. Set the baseline before serializing,
 * since the comparisons read it only at that time.
 */
using Flex.API.Helpers.Settings;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using System.ComponentModel;
using Flex.API.DataObjects.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station
{
    /// <summary>
    /// The IJsonSerialize type argument is this class, so the baseline is another ForegroundAlarm
    /// compared property by property.
    /// </summary>
    public class ForegroundAlarm : IJsonSerialize<ForegroundAlarm>
    {
        #region IJsonSerialize implementation

        /// <summary>
        /// Compared against by the ShouldSerialize methods; null until PrepareFlexJsonSerialize
        /// gets a non-null argument, and while null every property is reported as changed.
        /// </summary>
        private ForegroundAlarm _other;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(ForegroundAlarm other)
        {
            // Null is ignored, so a baseline set by an earlier call stays in use.
            if (other is null) return;
            _other = other;
        }

        /// <summary>
        /// Returns true if the baseline is missing, its PRI0 is null, or PRI0 differs from it.
        /// Example: baseline 3 and current 3 gives false and PRI0 is skipped; current 4 or null
        /// against baseline 3 gives true. A null value in the baseline always yields true, even
        /// when this value is null as well.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI0() => _other?.PRI0 is null || PRI0 != _other.PRI0;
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
        /// <summary>
        /// Named after the property PRI09 rather than PRI9, since the naming convention matches the
        /// method to the property by its exact name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI09() => _other?.PRI09 is null || PRI09 != _other.PRI09;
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
        /// The Name is the stored setting key and DefaultValue comes from
        /// SettingsConstants.Rgb255x255x255; each later property repeats this with its own key.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI0", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI0 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI1", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI1 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI2", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI2 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI3", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI3 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI4", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI4 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI5", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI5 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI6", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI6 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI7", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI7 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI8", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI8 { get; set; }

        /// <summary>
        /// The property is called PRI09 while its stored setting name is AG_FG_ALARM_PRI9, so code
        /// that looks it up by property name must use PRI09.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI9", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI09 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI10", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI10 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI11", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI11 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI12", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI12 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI13", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI13 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI14", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI14 { get; set; }

        /// <summary>
        /// Any property added after this one also needs a matching ShouldSerialize method to take
        /// part in the baseline comparison.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "AG_FG_ALARM_PRI15", DefaultValue = SettingsConstants.Rgb255x255x255)]
        public int? PRI15 { get; set; }
    }
}
