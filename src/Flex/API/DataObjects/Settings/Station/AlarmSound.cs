/*
 * Holds twenty-two string settings and decides, property by property, whether each one should be
 * written out. Each property carries a Station attribute with a label, a string value converter
 * and a default. PrepareFlexJsonSerialize first takes a baseline instance of the same type, and
 * each ShouldSerializeValN then compares its own string with the baseline's. A property counts as
 * needing output when there is no baseline, when the baseline's string is null, or when the two
 * strings differ. Equal strings against a baseline are the only case left out.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;
using System.ComponentModel;

namespace Flex.API.DataObjects.Settings.Station
{
    /// <summary>
    /// The generic IJsonSerialize argument is the class itself, so the baseline handed over is
    /// another AlarmSound with the same twenty-two properties.
    /// </summary>
    public class AlarmSound : IJsonSerialize<AlarmSound>
    {
        /// <summary>
        /// Baseline reference. It is null until PrepareFlexJsonSerialize receives a non-null
        /// instance, and while it is null every ShouldSerializeValN returns true, so no property is
        /// left out.
        /// </summary>
        private AlarmSound _other;

        /// <summary>
        /// Call this before the ShouldSerialize methods are used, or no comparison happens.
        /// EditorBrowsable Never hides it from IntelliSense only, not from callers.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(AlarmSound other)
        {
            // Null input is ignored and any earlier baseline stays in place, so passing null does
            // not reset the object to writing every property.
            if (other == null) return;

            // Only the reference is kept, so later edits to the baseline instance change the
            // result of later ShouldSerialize calls.
            _other = other;
        }

        /// <summary>
        /// The string != operator compares contents ordinally and case-sensitively, not references.
        /// For example, this "A" against baseline "A" gives false, "A" against "a" gives true, and
        /// this null against a baseline "A" gives true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal1()
        {
            // One test covers both a missing baseline and a baseline whose Val1 is null. Once past
            // it, _other is known to be non-null for the comparison below.
            if (_other?.Val1 == null)
                return true;

            // Returns true whenever the strings differ, including when this instance's Val1 is
            // null and the baseline's is not.
            return this.Val1 != _other.Val1;
        }

        /// <summary>
        /// Val2 follows the Val1 rule unchanged. Each method is tied to its property only by its
        /// name and the property it reads, so a renamed or added property needs its own matching
        /// method.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal2()
        {
            if (_other?.Val2 == null)
                return true;

            return this.Val2 != _other.Val2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal3()
        {
            if (_other?.Val3 == null)
                return true;

            return this.Val3 != _other.Val3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal4()
        {
            if (_other?.Val4 == null)
                return true;

            return this.Val4 != _other.Val4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal5()
        {
            if (_other?.Val5 == null)
                return true;

            return this.Val5 != _other.Val5;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal6()
        {
            if (_other?.Val6 == null)
                return true;

            return this.Val6 != _other.Val6;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal7()
        {
            if (_other?.Val7 == null)
                return true;

            return this.Val7 != _other.Val7;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal8()
        {
            if (_other?.Val8 == null)
                return true;

            return this.Val8 != _other.Val8;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal9()
        {
            if (_other?.Val9 == null)
                return true;

            return this.Val9 != _other.Val9;
        }

        /// <summary>
        /// The same body repeats through Val22. Check that each method reads the property named in
        /// its own name, because a copied body that compares the wrong ValN still compiles.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal10()
        {
            if (_other?.Val10 == null)
                return true;

            return this.Val10 != _other.Val10;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal11()
        {
            if (_other?.Val11 == null)
                return true;

            return this.Val11 != _other.Val11;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal12()
        {
            if (_other?.Val12 == null)
                return true;

            return this.Val12 != _other.Val12;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal13()
        {
            if (_other?.Val13 == null)
                return true;

            return this.Val13 != _other.Val13;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal14()
        {
            if (_other?.Val14 == null)
                return true;

            return this.Val14 != _other.Val14;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal15()
        {
            if (_other?.Val15 == null)
                return true;

            return this.Val15 != _other.Val15;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal16()
        {
            if (_other?.Val16 == null)
                return true;

            return this.Val16 != _other.Val16;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal17()
        {
            if (_other?.Val17 == null)
                return true;

            return this.Val17 != _other.Val17;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal18()
        {
            if (_other?.Val18 == null)
                return true;

            return this.Val18 != _other.Val18;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal19()
        {
            if (_other?.Val19 == null)
                return true;

            return this.Val19 != _other.Val19;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal20()
        {
            if (_other?.Val20 == null)
                return true;

            return this.Val20 != _other.Val20;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal21()
        {
            if (_other?.Val21 == null)
                return true;

            return this.Val21 != _other.Val21;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal22()
        {
            if (_other?.Val22 == null)
                return true;

            // This is the last comparison, giving one method for each of the twenty-two properties
            // below.
            return this.Val22 != _other.Val22;
        }

        /// <summary>
        /// The property is a plain reference type, so null is possible. The attribute's
        /// DefaultValue is not read by these comparisons, which see only this object's string and
        /// the baseline's.
        /// </summary>
        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 1", DefaultValue = "")]
        public string Val1 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 2", DefaultValue = "")]
        public string Val2 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 3", DefaultValue = "")]
        public string Val3 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 4", DefaultValue = "")]
        public string Val4 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 5", DefaultValue = "")]
        public string Val5 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 6", DefaultValue = "")]
        public string Val6 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 7", DefaultValue = "")]
        public string Val7 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 8", DefaultValue = "")]
        public string Val8 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 9", DefaultValue = "")]
        public string Val9 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 10", DefaultValue = "")]
        public string Val10 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 11", DefaultValue = "")]
        public string Val11 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 12", DefaultValue = "")]
        public string Val12 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 13", DefaultValue = "")]
        public string Val13 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 14", DefaultValue = "")]
        public string Val14 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 15", DefaultValue = "")]
        public string Val15 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 16", DefaultValue = "")]
        public string Val16 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 17", DefaultValue = "")]
        public string Val17 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 18", DefaultValue = "")]
        public string Val18 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 19", DefaultValue = "")]
        public string Val19 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 20", DefaultValue = "")]
        public string Val20 { get; set; }

        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 21", DefaultValue = "")]
        public string Val21 { get; set; }

        /// <summary>
        /// The final property, numbered 22 in its label, pairs with ShouldSerializeVal22 above.
        /// </summary>
        [Station(ValueConverter = typeof(StringValueConverter), Name = "ALARM SOUND 22", DefaultValue = "")]
        public string Val22 { get; set; }
    }
}
