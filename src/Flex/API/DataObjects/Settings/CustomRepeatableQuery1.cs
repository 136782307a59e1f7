/*
 * Holds one custom repeatable query's settings: four displayed strings, four field strings, four
 * nullable integer field types, a quantity and a name. Each property also has a ShouldSerialize
 * method that reports whether the property belongs in serialized output. PrepareFlexJsonSerialize
 * stores another instance as a baseline in _other, and each ShouldSerialize method compares its
 * property against the same property on that baseline. With no baseline, every property is
 * reported; with one, a property is reported only if the baseline value is null or differs. So the
 * baseline must be set before serialization for anything to be left out.
 */
using System.ComponentModel;

using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings
{
    public class CustomRepeatableQuery1 : IJsonSerialize<CustomRepeatableQuery1>
    {
        /// <summary>
        /// Baseline that all fourteen ShouldSerialize methods read. It stays null until
        /// PrepareFlexJsonSerialize gets a non-null argument, and it holds a reference, so later
        /// edits to that instance change the comparisons.
        /// </summary>
        private CustomRepeatableQuery1 _other;

        /// <summary>
        /// Each Settings attribute ties the property to a named setting, a converter and a declared
        /// default. String settings default to "", and a baseline "" is a real value, so a current
        /// "" against it is left out.
        /// </summary>
        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 1 Displayed 1", DefaultValue = "")]
        public string Displayed1 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 1 Displayed 2", DefaultValue = "")]
        public string Displayed2 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 1 Displayed 3", DefaultValue = "")]
        public string Displayed3 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 1 Displayed 4", DefaultValue = "")]
        public string Displayed4 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 1 Field 1", DefaultValue = "")]
        public string Field1 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 1 Field 2", DefaultValue = "")]
        public string Field2 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 1 Field 3", DefaultValue = "")]
        public string Field3 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 1 Field 4", DefaultValue = "")]
        public string Field4 { get; set; }

        /// <summary>
        /// Field types and quantity are nullable int with a declared default of 0. A current null
        /// against a baseline 0 counts as different and is reported.
        /// </summary>
        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 1 Field Type 1", DefaultValue = 0)]
        public int? FieldType1 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 1 Field Type 2", DefaultValue = 0)]
        public int? FieldType2 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 1 Field Type 3", DefaultValue = 0)]
        public int? FieldType3 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 1 Field Type 4", DefaultValue = 0)]
        public int? FieldType4 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 1 Field Qty", DefaultValue = 0)]
        public int? FieldQuantity { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 1 Name", DefaultValue = "")]
        public string Name { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(CustomRepeatableQuery1 other)
        {
            // A null argument is ignored rather than clearing the baseline, so this method can
            // replace an existing baseline but never remove it.
            if (other == null)
            {
                return;
            }

            _other = other;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDisplayed1()
        {
            // The left operand covers both a missing baseline and a null baseline value, and it
            // short-circuits, so _other is not dereferenced when null. Otherwise string !=
            // compares contents ordinally: "a" against "a" gives false and is omitted, "a" against
            // "A" gives true.
            return _other?.Displayed1 == null || Displayed1 != _other.Displayed1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDisplayed2()
        {
            return _other?.Displayed2 == null || Displayed2 != _other.Displayed2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDisplayed3()
        {
            return _other?.Displayed3 == null || Displayed3 != _other.Displayed3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDisplayed4()
        {
            return _other?.Displayed4 == null || Displayed4 != _other.Displayed4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeField1()
        {
            return _other?.Field1 == null || Field1 != _other.Field1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeField2()
        {
            return _other?.Field2 == null || Field2 != _other.Field2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeField3()
        {
            return _other?.Field3 == null || Field3 != _other.Field3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeField4()
        {
            return _other?.Field4 == null || Field4 != _other.Field4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFieldType1()
        {
            // Lifted int? comparison: current 3 against baseline 3 gives false, so FieldType1 is
            // omitted. Current null against baseline 0 gives true.
            return _other?.FieldType1 == null || FieldType1 != _other.FieldType1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFieldType2()
        {
            return _other?.FieldType2 == null || FieldType2 != _other.FieldType2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFieldType3()
        {
            return _other?.FieldType3 == null || FieldType3 != _other.FieldType3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFieldType4()
        {
            return _other?.FieldType4 == null || FieldType4 != _other.FieldType4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFieldQuantity()
        {
            // A quantity equal to the baseline's, such as 4 against 4, is dropped; 5 against 4 is
            // kept.
            return _other?.FieldQuantity == null || FieldQuantity != _other.FieldQuantity;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeName()
        {
            // A null Name against a non-null baseline Name such as "Q" is reported, since null !=
            // "Q" is true.
            return _other?.Name == null || Name != _other.Name;
        }
    }
}
