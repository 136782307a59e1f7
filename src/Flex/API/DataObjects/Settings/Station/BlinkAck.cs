/*
 * Holds sixteen nullable integer station settings, PRI0 through PRI15. Each is tied by its Station
 * attribute to a named key, an integer value converter and a declared default of 0.
 * PrepareFlexJsonSerialize records a second BlinkAck as a baseline. Each ShouldSerialize method
 * then compares its own property against that baseline, so that only values which differ are
 * reported as worth writing. The baseline has to be set before serialization for this filtering to
 * take effect; with no baseline, every ShouldSerialize method returns true.
 */
using System.ComponentModel;
using System.Text.Json;
using Flex.API.Helpers.Settings;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station
{
    public class BlinkAck : IJsonSerialize<BlinkAck>
    {
        /// <summary>
        /// Baseline to compare against; it stays null until PrepareFlexJsonSerialize receives a
        /// non-null argument. The reference itself is stored, so edits made to that object after
        /// the call change what the ShouldSerialize methods return.
        /// </summary>
        private BlinkAck _other = null;

        /// <summary>
        /// Sets the baseline used by every ShouldSerialize method in this class. Call it before
        /// serializing, or all sixteen properties are treated as changed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(BlinkAck other)
        {
            // A null argument is ignored, so an earlier baseline stays in place instead of being
            // cleared.
            if (other != null)
            {
                _other = other;
            }
        }
        /// <summary>
        /// Returns true when there is no baseline, when the baseline's value is null, or when the
        /// two values differ. Example: baseline PRI0 = 1 with PRI0 = 1 gives false, so the value
        /// can be left out; PRI0 = 3 gives true. Nullable comparison is lifted, so PRI0 = null
        /// against a baseline of 1 also gives true, and clearing a value counts as a change.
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
        /// <summary>
        /// Applies the same test to the last slot. Each method names one property explicitly, so
        /// any new property needs its own method of this shape.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePRI15()
        {
            return _other == null || _other.PRI15 == null || PRI15 != _other.PRI15;
        }

        /// <summary>
        /// Each property maps to one station key named by its attribute and converted by
        /// IntValueConverter. The declared default of 0 lives only in the attribute: a new instance
        /// holds null here because nothing in the class assigns the property.
        /// </summary>
        [Station(Name = "AG_BLINK_ACK_PRI0", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI0 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI1", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI1 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI2", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI2 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI3", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI3 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI4", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI4 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI5", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI5 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI6", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI6 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI7", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI7 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI8", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI8 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI9", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI9 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI10", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI10 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI11", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI11 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI12", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI12 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI13", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI13 { get; set; }
        [Station(Name = "AG_BLINK_ACK_PRI14", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI14 { get; set; }
        /// <summary>
        /// Renaming this property also means renaming ShouldSerializePRI15, whose name pairs it
        /// with the property.
        /// </summary>
        [Station(Name = "AG_BLINK_ACK_PRI15", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? PRI15 { get; set; }
    }
}
