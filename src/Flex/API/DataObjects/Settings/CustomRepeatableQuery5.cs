/*
 * Holds fourteen settings: four displayed strings, four field strings, four nullable field types,
 * a field quantity and a name. Each one carries a Settings attribute with its setting name,
 * default and value converter. For Newtonsoft.Json output, a baseline instance can be passed to
 * PrepareFlexJsonSerialize and kept in _other. Json.NET then calls the matching ShouldSerialize
 * method for each property, which compares the property with that baseline. A property is left out
 * only when the baseline holds a non-null value equal to the current one, so the baseline must be
 * set before serializing for anything to be dropped.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;
using Newtonsoft.Json;

namespace Flex.API.DataObjects.Settings
{
    /// <summary>
    /// Implements IJsonSerialize for its own type, so the baseline passed in is always another
    /// CustomRepeatableQuery5.
    /// </summary>
    public class CustomRepeatableQuery5 : IJsonSerialize<CustomRepeatableQuery5>
    {
        /// <summary>
        /// The string settings all declare an empty-string default. Their ShouldSerialize methods
        /// compare by string value, not by reference.
        /// </summary>
        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 5 Displayed 1", DefaultValue = "")]
        public string Displayed1 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 5 Displayed 2", DefaultValue = "")]
        public string Displayed2 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 5 Displayed 3", DefaultValue = "")]
        public string Displayed3 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 5 Displayed 4", DefaultValue = "")]
        public string Displayed4 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 5 Field 1", DefaultValue = "")]
        public string Field1 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 5 Field 2", DefaultValue = "")]
        public string Field2 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 5 Field 3", DefaultValue = "")]
        public string Field3 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 5 Field 4", DefaultValue = "")]
        public string Field4 { get; set; }

        /// <summary>
        /// Field types and the quantity are nullable ints with a declared default of 0. A null here
        /// differs from any baseline number, so a null property is written whenever the baseline
        /// has a value.
        /// </summary>
        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 5 Field Type 1", DefaultValue = 0)]
        public int? FieldType1 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 5 Field Type 2", DefaultValue = 0)]
        public int? FieldType2 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 5 Field Type 3", DefaultValue = 0)]
        public int? FieldType3 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 5 Field Type 4", DefaultValue = 0)]
        public int? FieldType4 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 5 Field Qty", DefaultValue = 0)]
        public int? FieldQuantity { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 5 Name", DefaultValue = "")]
        public string Name { get; set; }


        /// <summary>
        /// The baseline used for the comparisons. It stays null until PrepareFlexJsonSerialize gets
        /// a non-null argument, and while null every property is written.
        /// </summary>
        private CustomRepeatableQuery5 _other;

        /// <summary>
        /// Stores the baseline for later comparisons. A null argument returns early and leaves any
        /// earlier baseline in place rather than clearing it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(CustomRepeatableQuery5 other)
        {
            if (other == null)
                return;

            _other = other;
        }
		
		/// <summary>
		/// Found by Json.NET through its ShouldSerialize naming rule. For example, a baseline
		/// Displayed1 of "A" with a current "A" gives false and the property is dropped. A current
		/// "B" gives true. A null baseline value, or no baseline at all, gives true.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeDisplayed1()
		{
			if (_other?.Displayed1 != null)
				return Displayed1 != _other.Displayed1;

			return true;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeDisplayed2()
		{
			if (_other?.Displayed2 != null)
				return Displayed2 != _other.Displayed2;

			return true;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeDisplayed3()
		{
			if (_other?.Displayed3 != null)
				return Displayed3 != _other.Displayed3;

			return true;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeDisplayed4()
		{
			if (_other?.Displayed4 != null)
				return Displayed4 != _other.Displayed4;

			return true;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeField1()
		{
			if (_other?.Field1 != null)
				return Field1 != _other.Field1;

			return true;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeField2()
		{
			if (_other?.Field2 != null)
				return Field2 != _other.Field2;

			return true;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeField3()
		{
			if (_other?.Field3 != null)
				return Field3 != _other.Field3;

			return true;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeField4()
		{
			if (_other?.Field4 != null)
				return Field4 != _other.Field4;

			return true;
		}
		
		/// <summary>
		/// With a baseline FieldType1 of 3, a current 3 is omitted, while a current null or 4 is
		/// written. If the baseline value is null, the property is always written.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFieldType1()
		{
			if (_other?.FieldType1 != null)
				return FieldType1 != _other.FieldType1;

			return true;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFieldType2()
		{
			if (_other?.FieldType2 != null)
				return FieldType2 != _other.FieldType2;

			return true;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFieldType3()
		{
			if (_other?.FieldType3 != null)
				return FieldType3 != _other.FieldType3;

			return true;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFieldType4()
		{
			if (_other?.FieldType4 != null)
				return FieldType4 != _other.FieldType4;

			return true;
		}
		
		/// <summary>
		/// Applies the same rule to the quantity: equal non-null baseline and current values omit
		/// it, and any other case writes it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFieldQuantity()
		{
			if (_other?.FieldQuantity != null)
				return FieldQuantity != _other.FieldQuantity;

			return true;
		}
		
		/// <summary>
		/// The last check, for Name, follows the same baseline rule as every other property in the
		/// class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeName()
		{
			if (_other?.Name != null)
				return Name != _other.Name;

			return true;
		}
		

    }
}
