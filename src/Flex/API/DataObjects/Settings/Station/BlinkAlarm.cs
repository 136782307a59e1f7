/*
 * Holds sixteen nullable integer station settings, PRI0 through PRI15. Each maps through its
 * Station attribute to a named key, an integer value converter and a declared default of 1. A call
 * to PrepareFlexJsonSerialize stores another BlinkAlarm as the reference for comparison. After
 * that, each ShouldSerialize method reports true only for a property whose value differs from the
 * reference, or whose reference value is null. Without that earlier call no reference exists, and
 * every property reports true, so the order of calls decides whether unchanged values are
 * filtered.
 */
using System.ComponentModel;
using System.Text.Json;
using Flex.API.Helpers.Settings;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station
{
    public class BlinkAlarm : IJsonSerialize<BlinkAlarm>
    {
        /// <summary>
        /// Reference instance for the comparisons; null until a non-null instance is passed in. The
        /// object is held by reference, not copied, so later changes to it affect every
        /// ShouldSerialize result.
        /// </summary>
        private BlinkAlarm _other = null;

        /// <summary>
        /// Records the reference used by all sixteen ShouldSerialize methods. It must run before
        /// serialization for unchanged values to be filtered out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(BlinkAlarm other)
        {
            // Passing null does nothing, leaving any earlier reference in effect rather than
            // resetting it.
            if (other != null)
            {
                _other = other;
            }
        }
        /// <summary>
        /// Three short-circuit checks in order: no reference, a null reference value, then
        /// inequality. Example: reference PRI0 = 1 with PRI0 = 1 yields false; PRI0 = 0 yields
        /// true. A reference value of null yields true whatever PRI0 holds, and PRI0 = null against
        /// a reference of 1 yields true through lifted inequality.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI0()
        {
            return _other == null || _other.PRI0 == null || PRI0 != _other.PRI0;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI1()
        {
            return _other == null || _other.PRI1 == null || PRI1 != _other.PRI1;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI2()
        {
            return _other == null || _other.PRI2 == null || PRI2 != _other.PRI2;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI3()
        {
            return _other == null || _other.PRI3 == null || PRI3 != _other.PRI3;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI4()
        {
            return _other == null || _other.PRI4 == null || PRI4 != _other.PRI4;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI5()
        {
            return _other == null || _other.PRI5 == null || PRI5 != _other.PRI5;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI6()
        {
            return _other == null || _other.PRI6 == null || PRI6 != _other.PRI6;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI7()
        {
            return _other == null || _other.PRI7 == null || PRI7 != _other.PRI7;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI8()
        {
            return _other == null || _other.PRI8 == null || PRI8 != _other.PRI8;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI9()
        {
            return _other == null || _other.PRI9 == null || PRI9 != _other.PRI9;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI10()
        {
            return _other == null || _other.PRI10 == null || PRI10 != _other.PRI10;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI11()
        {
            return _other == null || _other.PRI11 == null || PRI11 != _other.PRI11;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI12()
        {
            return _other == null || _other.PRI12 == null || PRI12 != _other.PRI12;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI13()
        {
            return _other == null || _other.PRI13 == null || PRI13 != _other.PRI13;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI14()
        {
            return _other == null || _other.PRI14 == null || PRI14 != _other.PRI14;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI15()
        {
            // Same comparison for the final slot. Every method names its property directly, so an
            // added slot needs a matching method.
            return _other == null || _other.PRI15 == null || PRI15 != _other.PRI15;
        }

        /// <summary>
        /// Each property is bound to one station key by its attribute and converted by
        /// IntValueConverter. The default of 1 is only declared in the attribute; the property
        /// itself starts as null because nothing here assigns it.
        /// </summary>
        [Station(Name = "AG_BLINK_ALARM_PRI0", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI0 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI1", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI1 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI2", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI2 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI3", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI3 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI4", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI4 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI5", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI5 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI6", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI6 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI7", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI7 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI8", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI8 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI9", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI9 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI10", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI10 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI11", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI11 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI12", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI12 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI13", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI13 { get; set; }
        [Station(Name = "AG_BLINK_ALARM_PRI14", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI14 { get; set; }
        /// <summary>
        /// ShouldSerializePRI15 is paired with this property by name, so the two must be renamed
        /// together.
        /// </summary>
        [Station(Name = "AG_BLINK_ALARM_PRI15", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? PRI15 { get; set; }
    }
}
