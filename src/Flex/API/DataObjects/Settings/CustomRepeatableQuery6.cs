/*
 * Holds fourteen settings: four displayed strings, four field strings, four nullable field types,
 * a field quantity and a name. Each one is tagged with a Settings attribute giving its setting
 * name, default and converter. A baseline instance given to PrepareFlexJsonSerialize is kept in
 * _other. When Newtonsoft.Json serializes the object, it calls the per-property ShouldSerialize
 * methods, and each one compares its property with that baseline. A property is omitted only if
 * the baseline has a non-null value equal to the current value; otherwise it is written, so the
 * output lists only what differs from a known baseline.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;
using Newtonsoft.Json;

namespace Flex.API.DataObjects.Settings
{
    /// <summary>
    /// Its IJsonSerialize implementation is typed to itself, so baselines are
    /// CustomRepeatableQuery6 instances.
    /// </summary>
    public class CustomRepeatableQuery6 : IJsonSerialize<CustomRepeatableQuery6>
    {
        /// <summary>
        /// String settings default to an empty string in their attributes. The omission check uses
        /// string value equality.
        /// </summary>
        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 6 Displayed 1", DefaultValue = "")]
        public string Displayed1 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 6 Displayed 2", DefaultValue = "")]
        public string Displayed2 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 6 Displayed 3", DefaultValue = "")]
        public string Displayed3 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 6 Displayed 4", DefaultValue = "")]
        public string Displayed4 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 6 Field 1", DefaultValue = "")]
        public string Field1 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 6 Field 2", DefaultValue = "")]
        public string Field2 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 6 Field 3", DefaultValue = "")]
        public string Field3 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 6 Field 4", DefaultValue = "")]
        public string Field4 { get; set; }

        /// <summary>
        /// Nullable int settings declare a default of 0. Under the lifted != operator, a null
        /// current value against a baseline of 2 counts as different and is written.
        /// </summary>
        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 6 Field Type 1", DefaultValue = 0)]
        public int? FieldType1 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 6 Field Type 2", DefaultValue = 0)]
        public int? FieldType2 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 6 Field Type 3", DefaultValue = 0)]
        public int? FieldType3 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 6 Field Type 4", DefaultValue = 0)]
        public int? FieldType4 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Custom Repeatable Query 6 Field Qty", DefaultValue = 0)]
        public int? FieldQuantity { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Repeatable Query 6 Name", DefaultValue = "")]
        public string Name { get; set; }


        /// <summary>
        /// Baseline read by every ShouldSerialize method. While it is null, no property is ever
        /// omitted.
        /// </summary>
        private CustomRepeatableQuery6 _other;

        /// <summary>
        /// Records the baseline. Passing null changes nothing, so an earlier baseline stays active
        /// for the next serialization.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(CustomRepeatableQuery6 other)
        {
            if (other == null)
                return;

            _other = other;
        }
		
		/// <summary>
		/// Json.NET calls this by naming convention before writing Displayed1. With a baseline of
		/// "X" and a current "X" it returns false. With a current "Y", or a null baseline value, it
		/// returns true.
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
		/// For example, a baseline FieldType1 of 7 and a current 7 omit the property. A current 8,
		/// or a baseline value of null, keeps it.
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
		/// Uses the same rule for the quantity: it is skipped only when it matches a non-null
		/// baseline value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFieldQuantity()
		{
			if (_other?.FieldQuantity != null)
				return FieldQuantity != _other.FieldQuantity;

			return true;
		}
		
		/// <summary>
		/// Name is compared by string value against the baseline, like the other string settings.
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
