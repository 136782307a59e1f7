/*
 * Holds eight text settings, each tagged with a Settings attribute that gives a Name, a
 * DefaultValue and a StringValueConverter, and decides property by property whether the value goes
 * into JSON output. PrepareFlexJsonSerialize stores a baseline instance in _other. Each
 * ShouldSerialize method then compares its own property with the same property on that baseline. A
 * value is left out only when a baseline exists, its value is non-null, and the two strings are
 * equal. If PrepareFlexJsonSerialize is never called, every property is written.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings
{
    /// <summary>
    /// Implements IJsonSerialize for its own type, so the baseline handed to
    /// PrepareFlexJsonSerialize is another CardholderSelection.
    /// </summary>
    public class CardholderSelection : IJsonSerialize<CardholderSelection>
    {
        #region Properties

        /// <summary>
        /// All eight properties follow one pattern: the digit in Name and in DefaultValue matches
        /// the property suffix, and every Name keeps two spaces before that digit.
        /// </summary>
        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Personnel Selection String  1", DefaultValue = "Custom Tab 1")]
        public string String1 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Personnel Selection String  2", DefaultValue = "Custom Tab 2")]
        public string String2 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Personnel Selection String  3", DefaultValue = "Custom Tab 3")]
        public string String3 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Personnel Selection String  4", DefaultValue = "Custom Tab 4")]
        public string String4 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Personnel Selection String  5", DefaultValue = "Custom Tab 5")]
        public string String5 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Personnel Selection String  6", DefaultValue = "Custom Tab 6")]
        public string String6 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Personnel Selection String  7", DefaultValue = "Custom Tab 7")]
        public string String7 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Personnel Selection String  8", DefaultValue = "Custom Tab 8")]
        public string String8 { get; set; }

        #endregion

        #region Serialization

        /// <summary>
        /// Baseline read by every ShouldSerialize method below; it stays null until
        /// PrepareFlexJsonSerialize receives a non-null instance.
        /// </summary>
        private CardholderSelection _other;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(CardholderSelection other)
        {
            // A null argument returns early, so any baseline stored by an earlier call stays in
            // effect instead of being cleared.
            if (other == null) return;
            // Stores the reference rather than a copy, so later edits to the baseline object
            // change what the comparisons return.
            _other = other;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeString1()
        {
            // With no baseline, or a null baseline value, there is nothing to compare against, so
            // String1 is written even when it is null itself.
            if (_other?.String1 == null) return true;
            // The string inequality operator compares text by value. With a baseline of "Custom
            // Tab 1", a String1 of "Custom Tab 1" returns false and is omitted. "Lobby" or null
            // returns true.
            return String1 != _other.String1;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeString2()
        {
            // Same rule as String1, applied to String2.
            if (_other?.String2 == null) return true;
            return String2 != _other.String2;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeString3()
        {
            if (_other?.String3 == null) return true;
            return String3 != _other.String3;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeString4()
        {
            if (_other?.String4 == null) return true;
            return String4 != _other.String4;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeString5()
        {
            if (_other?.String5 == null) return true;
            return String5 != _other.String5;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeString6()
        {
            if (_other?.String6 == null) return true;
            return String6 != _other.String6;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeString7()
        {
            if (_other?.String7 == null) return true;
            return String7 != _other.String7;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeString8()
        {
            // The last check repeats the rule for String8.
            if (_other?.String8 == null) return true;
            return String8 != _other.String8;
        }

        #endregion
    }
}
