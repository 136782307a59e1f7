/*
 * Holds two groups of sixteen nullable integer settings, PRI0 through PRI15, each bound by a
 * Station attribute to a key, the IntValueConverter and a default constant shared by every
 * property of its class. Serialization is diff-based. A caller first hands
 * PrepareFlexJsonSerialize a reference instance of the same class. The serializer then asks each
 * ShouldSerialize method, which reports a property only when it differs from that reference or the
 * reference has no value for it. Without a prior call to PrepareFlexJsonSerialize, every property
 * is written. The two classes differ only in their key prefixes and default constant.
 */
using Flex.API.Attributes.Settings;
using System.ComponentModel;
using System.ComponentModel.Design;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.DataObjects.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station
{
    /// <summary>
    /// Sixteen settings read under AG_BG_ACK_PRI0 to AG_BG_ACK_PRI15. A property that is itself
    /// null is reported for serialization in every case: either the guard returns true, or null is
    /// compared with a set reference value and is never equal to it.
    /// </summary>
    public class BackgroundAck : Flex.API.Helpers.Settings.IJsonSerialize<BackgroundAck>
    {
        /// <summary>
        /// Each attribute supplies the station key, the converter type and the default. All sixteen
        /// entries here share the same default constant, so changing one slot's default means
        /// editing that attribute alone.
        /// </summary>
        [Station(Name = "AG_BG_ACK_PRI0", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI0 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI1", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI1 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI2", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI2 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI3", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI3 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI4", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI4 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI5", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI5 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI6", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI6 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI7", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI7 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI8", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI8 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI9", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI9 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI10", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI10 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI11", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI11 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI12", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI12 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI13", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI13 { get; set; }

        [Station(Name = "AG_BG_ACK_PRI14", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI14 { get; set; }

        /// <summary>
        /// Every property has a ShouldSerialize method with the same suffix below. A new slot needs
        /// both the attribute and a matching method to take part in the comparison.
        /// </summary>
        [Station(Name = "AG_BG_ACK_PRI15", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb135x206x250)]
        public int? PRI15 { get; set; }


        /// <summary>
        /// Reference instance that every ShouldSerialize method compares against. It stays null
        /// until PrepareFlexJsonSerialize gets a non-null argument and is never reset within this
        /// class, so it persists across later serializations of the same object.
        /// </summary>
        private BackgroundAck _other;

        /// <summary>
        /// Stores the reference that the ShouldSerialize methods diff against, and it must run
        /// before serialization for any property to be omitted. EditorBrowsable(Never) hides it
        /// from editor completion while keeping it public, as the IJsonSerialize interface
        /// requires.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(BackgroundAck other)
        {
            // A null argument leaves any earlier reference in place rather than clearing it, so
            // passing null does not turn diffing off once it has been on.
            if (other == null) return;

            _other = other;
        }

        /// <summary>
        /// Named after PRI0 so the serializer can ask, per property, whether to write it. It
        /// returns true to write and false to omit.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI0()
        {
            // With no reference, or no reference value for this slot, there is nothing to compare,
            // so the property is always written.
            if (_other == null || _other.PRI0 == null) return true;

            // Nullable inequality: with the reference at 5, a value of 5 gives false and is
            // omitted, 7 gives true, and null gives true.
            return PRI0 != _other.PRI0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI1()
        {
            if (_other == null || _other.PRI1 == null) return true;

            return PRI1 != _other.PRI1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI2()
        {
            if (_other == null || _other.PRI2 == null) return true;

            return PRI2 != _other.PRI2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI3()
        {
            if (_other == null || _other.PRI3 == null) return true;

            return PRI3 != _other.PRI3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI4()
        {
            if (_other == null || _other.PRI4 == null) return true;

            return PRI4 != _other.PRI4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI5()
        {
            if (_other == null || _other.PRI5 == null) return true;

            return PRI5 != _other.PRI5;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI6()
        {
            if (_other == null || _other.PRI6 == null) return true;

            return PRI6 != _other.PRI6;
        }

        /// <summary>
        /// Each of these methods reads only its own slot on both objects, so slots are decided
        /// independently: PRI7 can be omitted while PRI8 is written.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI7()
        {
            if (_other == null || _other.PRI7 == null) return true;

            return PRI7 != _other.PRI7;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI8()
        {
            if (_other == null || _other.PRI8 == null) return true;

            return PRI8 != _other.PRI8;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI9()
        {
            if (_other == null || _other.PRI9 == null) return true;

            return PRI9 != _other.PRI9;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI10()
        {
            if (_other == null || _other.PRI10 == null) return true;

            return PRI10 != _other.PRI10;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI11()
        {
            if (_other == null || _other.PRI11 == null) return true;

            return PRI11 != _other.PRI11;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI12()
        {
            if (_other == null || _other.PRI12 == null) return true;

            return PRI12 != _other.PRI12;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI13()
        {
            if (_other == null || _other.PRI13 == null) return true;

            return PRI13 != _other.PRI13;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI14()
        {
            if (_other == null || _other.PRI14 == null) return true;

            return PRI14 != _other.PRI14;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI15()
        {
            if (_other == null || _other.PRI15 == null) return true;

            return PRI15 != _other.PRI15;
        }

    }

    /// <summary>
    /// Same shape as BackgroundAck, with AG_BG_ALARM_ keys and a different default constant. Its
    /// reference must itself be a BackgroundAlarm, so a BackgroundAck instance cannot serve as the
    /// baseline.
    /// </summary>
    public class BackgroundAlarm : Flex.API.Helpers.Settings.IJsonSerialize<BackgroundAlarm>
    {
        /// <summary>
        /// All sixteen entries here share one default constant, distinct from the one used by
        /// BackgroundAck.
        /// </summary>
        [Station(Name = "AG_BG_ALARM_PRI0", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI0 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI1", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI1 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI2", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI2 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI3", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI3 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI4", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI4 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI5", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI5 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI6", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI6 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI7", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI7 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI8", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI8 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI9", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI9 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI10", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI10 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI11", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI11 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI12", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI12 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI13", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI13 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI14", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI14 { get; set; }

        [Station(Name = "AG_BG_ALARM_PRI15", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb240x120x120)]
        public int? PRI15 { get; set; }


        /// <summary>
        /// Baseline for this object's comparisons, set only through PrepareFlexJsonSerialize.
        /// </summary>
        private BackgroundAlarm _other;

        /// <summary>
        /// Same contract as in BackgroundAck: call it before serializing so that unchanged values
        /// are omitted.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(BackgroundAlarm other)
        {
            // Null keeps the current baseline. With no earlier call, the field stays null and
            // every property will be written.
            if (other == null) return;

            _other = other;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI0()
        {
            // The short-circuit keeps _other.PRI0 from being read when _other is null, which would
            // otherwise throw a NullReferenceException.
            if (_other == null || _other.PRI0 == null) return true;

            // Example: when the baseline PRI0 equals this object's PRI0, the result is false, so
            // only slots that differ from the baseline appear in the output.
            return PRI0 != _other.PRI0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI1()
        {
            if (_other == null || _other.PRI1 == null) return true;

            return PRI1 != _other.PRI1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI2()
        {
            if (_other == null || _other.PRI2 == null) return true;

            return PRI2 != _other.PRI2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI3()
        {
            if (_other == null || _other.PRI3 == null) return true;

            return PRI3 != _other.PRI3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI4()
        {
            if (_other == null || _other.PRI4 == null) return true;

            return PRI4 != _other.PRI4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI5()
        {
            if (_other == null || _other.PRI5 == null) return true;

            return PRI5 != _other.PRI5;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI6()
        {
            if (_other == null || _other.PRI6 == null) return true;

            return PRI6 != _other.PRI6;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI7()
        {
            if (_other == null || _other.PRI7 == null) return true;

            return PRI7 != _other.PRI7;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI8()
        {
            if (_other == null || _other.PRI8 == null) return true;

            return PRI8 != _other.PRI8;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI9()
        {
            if (_other == null || _other.PRI9 == null) return true;

            return PRI9 != _other.PRI9;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI10()
        {
            if (_other == null || _other.PRI10 == null) return true;

            return PRI10 != _other.PRI10;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI11()
        {
            if (_other == null || _other.PRI11 == null) return true;

            return PRI11 != _other.PRI11;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI12()
        {
            if (_other == null || _other.PRI12 == null) return true;

            return PRI12 != _other.PRI12;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI13()
        {
            if (_other == null || _other.PRI13 == null) return true;

            return PRI13 != _other.PRI13;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI14()
        {
            if (_other == null || _other.PRI14 == null) return true;

            return PRI14 != _other.PRI14;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI15()
        {
            // The last slot follows the identical guard, so a baseline with PRI15 unset forces
            // PRI15 to be written whatever its value.
            if (_other == null || _other.PRI15 == null) return true;

            return PRI15 != _other.PRI15;
        }

    }
}
