/*
 * Holds three optional station sort-order settings and decides, for JSON output, which of them to
 * write by comparing each with a reference instance. PrepareFlexJsonSerialize sets that reference
 * and must run before serialization; with no reference, every value is written.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;
namespace Flex.API.DataObjects.Settings.Station
{
	public class SortOrder : IJsonSerialize<SortOrder>
	{
		private SortOrder _other = null;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void PrepareFlexJsonSerialize(SortOrder other)
		{
			// A null argument is ignored, so any reference set earlier stays in place.
			if (other == null)
			{
				return;
			}
			_other = other;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeOrder1()
		{
			// Example: Order1 = 3 with reference Order1 = 3 gives false and is skipped; a
			// reference with no value, or no reference at all, gives true.
			var res = _other == null || _other.Order1.HasValue == false || Order1 != _other.Order1;
			if (res == true)
			{
				return true;
			}

			return false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeOrder2()
		{
			var res = _other == null || _other.Order2.HasValue == false || Order2 != _other.Order2;
			if (res == true)
			{
				return true;
			}

			return false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeOrder3()
		{
			var res = _other == null || _other.Order3.HasValue == false || Order3 != _other.Order3;
			if (res == true)
			{
				return true;
			}

			return false;
		}

		[Station(ValueConverter = typeof(IntValueConverter), Name = "Other Sort Order 1", DefaultValue = 0)]
		public int? Order1
		{
			get; set;
		}
		[Station(ValueConverter = typeof(IntValueConverter), Name = "Other Sort Order 2", DefaultValue = 0)]
		public int? Order2
		{
			get; set;
		}
		[Station(ValueConverter = typeof(IntValueConverter), Name = "Other Sort Order 3", DefaultValue = 0)]
		public int? Order3
		{
			get; set;
		}
	}
}
