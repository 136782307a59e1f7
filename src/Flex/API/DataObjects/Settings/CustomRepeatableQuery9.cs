/*
 * Filters a group of custom repeatable query settings down to those that differ from a baseline
 * instance of the same class. The caller sets the baseline through PrepareFlexJsonSerialize before
 * serializing. Each ShouldSerialize method reads the matching property from that baseline. It
 * reports true if the baseline is absent, if the baseline's property is null, or if the current
 * value differs, and false only when both hold equal non-null values. Each property carries a
 * Settings attribute with a name, a value converter and a default value.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;
using System.ComponentModel;

namespace Flex.API.DataObjects.Settings
{
    /// <summary>
    /// Implements IJsonSerialize with its own type, so each property here is compared with the
    /// property of the same name on another CustomRepeatableQuery9.
    /// </summary>
    public class CustomRepeatableQuery9 : IJsonSerialize<CustomRepeatableQuery9>
    {
        #region serializer

        /// <summary>
        /// Baseline used by every ShouldSerialize method; it stays null until
        /// PrepareFlexJsonSerialize runs, and in that state all properties are reported for
        /// writing. It is stored by reference, so mutating the baseline afterwards changes the
        /// outcome.
        /// </summary>
        private CustomRepeatableQuery9 _other;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(CustomRepeatableQuery9 other)
        {
            // An early return on null keeps whatever baseline an earlier call stored, so a null
            // cannot be used to reset it.
            if (other == null)
                return;

            _other = other;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDisplayed1()
        {
            // A missing baseline and a null baseline value take the same path here and force the
            // property to be written.
            if (_other?.Displayed1 == null)
                return true;
            // Returns false only for equal content. With a baseline of "P" and a current value of
            // "P" the property is dropped; a current value of "Q", or null, against "P" keeps it.
            return Displayed1 != _other.Displayed1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDisplayed2()
        {
            if (_other?.Displayed2 == null)
                return true;
            return Displayed2 != _other.Displayed2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDisplayed3()
        {
            if (_other?.Displayed3 == null)
                return true;
            return Displayed3 != _other.Displayed3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDisplayed4()
        {
            if (_other?.Displayed4 == null)
                return true;
            return Displayed4 != _other.Displayed4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeField1()
        {
            if (_other?.Field1 == null)
                return true;
            return Field1 != _other.Field1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeField2()
        {
            if (_other?.Field2 == null)
                return true;
            return Field2 != _other.Field2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeField3()
        {
            if (_other?.Field3 == null)
                return true;
            return Field3 != _other.Field3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeField4()
        {
            if (_other?.Field4 == null)
                return true;
            return Field4 != _other.Field4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFieldType1()
        {
            if (_other?.FieldType1 == null)
                return true;
            // The lifted int? comparison treats null as unequal to any number. A baseline of 2
            // against a current 2 is skipped; a current null against 2 is written.
            return FieldType1 != _other.FieldType1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFieldType2()
        {
            if (_other?.FieldType2 == null)
                return true;
            return FieldType2 != _other.FieldType2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFieldType3()
        {
            if (_other?.FieldType3 == null)
                return true;
            return FieldType3 != _other.FieldType3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFieldType4()
        {
            if (_other?.FieldType4 == null)
                return true;
            return FieldType4 != _other.FieldType4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFieldQuantity()
        {
            if (_other?.FieldQuantity == null)
                return true;
            // The quantity is compared exactly like the field types, so only a differing value or
            // a null baseline gets it written.
            return FieldQuantity != _other.FieldQuantity;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeName()
        {
            if (_other?.Name == null)
                return true;
            return Name != _other.Name;
        }

        #endregion serializer

        #region settings

        /// <summary>
        /// DefaultValue is not used in this class. An unset property remains null, and its
        /// ShouldSerialize check compares null rather than the empty default.
        /// </summary>
        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 9 Displayed 1", DefaultValue = "")]
        public string Displayed1 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 9 Displayed 2", DefaultValue = "")]
        public string Displayed2 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 9 Displayed 3", DefaultValue = "")]
        public string Displayed3 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 9 Displayed 4", DefaultValue = "")]
        public string Displayed4 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 9 Field 1", DefaultValue = "")]
        public string Field1 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 9 Field 2", DefaultValue = "")]
        public string Field2 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 9 Field 3", DefaultValue = "")]
        public string Field3 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 9 Field 4", DefaultValue = "")]
        public string Field4 { get; set; }

        /// <summary>
        /// A nullable int lets an unset null stay separate from an explicit 0, the declared
        /// default. The ShouldSerialize check counts these as different values.
        /// </summary>
        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 9 Field Type 1", DefaultValue = 0)]
        public int? FieldType1 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 9 Field Type 2", DefaultValue = 0)]
        public int? FieldType2 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 9 Field Type 3", DefaultValue = 0)]
        public int? FieldType3 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 9 Field Type 4", DefaultValue = 0)]
        public int? FieldType4 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 9 Field Qty", DefaultValue = 0)]
        public int? FieldQuantity { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 9 Name", DefaultValue = "")]
        public string Name { get; set; }

        #endregion settings
    }
}
