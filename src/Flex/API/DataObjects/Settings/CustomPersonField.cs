/*
 * Holds nineteen text settings for custom person fields and writes to JSON only those whose values
 * differ from a baseline instance. Each property carries a Tenant attribute with a base Name, a
 * TenantName pattern containing a literal {tenantIndex} placeholder, a DefaultValue and
 * IncludeBaseSetting set to false. PrepareFlexJsonSerialize stores the baseline in _other. Each
 * ShouldSerialize method compares one property with the baseline's value and returns true when
 * they differ or when the baseline or its value is null. The baseline has to be prepared before
 * serialization, or no property is ever left out.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings
{
    /// <summary>
    /// Implements IJsonSerialize for its own type, so the baseline is another CustomPersonField.
    /// </summary>
    public class CustomPersonField : IJsonSerialize<CustomPersonField>
    {
        #region Properties

        #region Additional Person Properties Section

        /// <summary>
        /// Name numbers do not follow declaration order. Value1 to Value3 use 3 to 5, Field1 to
        /// Field3 use 0 to 2, and Field4 to Field16 use 6 to 18. In every TenantName, the number
        /// after the dash is the Name number plus one. Here Value1 pairs Name 3 with the suffix 4.
        /// </summary>
        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 3",  TenantName = "Custom Person Field {tenantIndex}-4", DefaultValue = "Custom Value 1",
            IncludeBaseSetting = false)]
        public string Value1 { get; set; }

        /// <summary>
        /// {tenantIndex} is part of the attribute text as written; nothing in this class replaces
        /// it with a number.
        /// </summary>
        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 4", TenantName = "Custom Person Field {tenantIndex}-5", DefaultValue = "Custom Value 2",
            IncludeBaseSetting = false)]
        public string Value2 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 5", TenantName = "Custom Person Field {tenantIndex}-6", DefaultValue = "Custom Value 3",
            IncludeBaseSetting = false)]
        public string Value3 { get; set; }

        /// <summary>
        /// DefaultValue numbering follows the property suffix, not the Name number. Field1 defaults
        /// to "Custom 1" while its Name number is 0, and Value1 defaults to "Custom Value 1".
        /// </summary>
        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 0",  TenantName = "Custom Person Field {tenantIndex}-1", DefaultValue = "Custom 1",
            IncludeBaseSetting = false)]
        public string Field1 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 1", TenantName = "Custom Person Field {tenantIndex}-2", DefaultValue = "Custom 2",
            IncludeBaseSetting = false)]
        public string Field2 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 2", TenantName = "Custom Person Field {tenantIndex}-3", DefaultValue = "Custom 3",
            IncludeBaseSetting = false)]
        public string Field3 { get; set; }

        /// <summary>
        /// Field4 resumes the Name sequence at 6 because the three Value properties took 3 to 5. So
        /// Field4 has Name 6, TenantName suffix 7 and default "Custom 4".
        /// </summary>
        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 6", TenantName = "Custom Person Field {tenantIndex}-7", DefaultValue = "Custom 4",
            IncludeBaseSetting = false)]
        public string Field4 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 7", TenantName = "Custom Person Field {tenantIndex}-8", DefaultValue = "Custom 5",
            IncludeBaseSetting = false)]
        public string Field5 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 8", TenantName = "Custom Person Field {tenantIndex}-9", DefaultValue = "Custom 6",
            IncludeBaseSetting = false)]
        public string Field6 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 9", TenantName = "Custom Person Field {tenantIndex}-10", DefaultValue = "Custom 7",
            IncludeBaseSetting = false)]
        public string Field7 { get; set; }

        /// <summary>
        /// Field8 shows the steady offset from Field4 onward: Name 10 is the suffix plus two, the
        /// TenantName suffix is 11, and the default is "Custom 8".
        /// </summary>
        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 10", TenantName = "Custom Person Field {tenantIndex}-11", DefaultValue = "Custom 8",
            IncludeBaseSetting = false)]
        public string Field8 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 11", TenantName = "Custom Person Field {tenantIndex}-12", DefaultValue = "Custom 9",
            IncludeBaseSetting = false)]
        public string Field9 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 12", TenantName = "Custom Person Field {tenantIndex}-13", DefaultValue = "Custom 10",
            IncludeBaseSetting = false)]
        public string Field10 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 13", TenantName = "Custom Person Field {tenantIndex}-14", DefaultValue = "Custom 11",
            IncludeBaseSetting = false)]
        public string Field11 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 14", TenantName = "Custom Person Field {tenantIndex}-15", DefaultValue = "Custom 12",
            IncludeBaseSetting = false)]
        public string Field12 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 15", TenantName = "Custom Person Field {tenantIndex}-16", DefaultValue = "Custom 13",
            IncludeBaseSetting = false)]
        public string Field13 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 16", TenantName = "Custom Person Field {tenantIndex}-17", DefaultValue = "Custom 14",
            IncludeBaseSetting = false)]
        public string Field14 { get; set; }

        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 17", TenantName = "Custom Person Field {tenantIndex}-18", DefaultValue = "Custom 15",
            IncludeBaseSetting = false)]
        public string Field15 { get; set; }

        /// <summary>
        /// The last entry ends the run with Name 18, TenantName suffix 19 and default "Custom 16".
        /// </summary>
        [Tenant(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Person Field 18", TenantName = "Custom Person Field {tenantIndex}-19", DefaultValue = "Custom 16",
            IncludeBaseSetting = false)]
        public string Field16 { get; set; }

        #endregion

        #endregion

        #region Serialization

        /// <summary>
        /// Baseline shared by all nineteen ShouldSerialize methods; it is null until a non-null
        /// instance is passed to PrepareFlexJsonSerialize.
        /// </summary>
        private CustomPersonField _other;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(CustomPersonField other)
        {
            // Null is ignored rather than clearing _other, so a baseline set by an earlier call
            // keeps applying to later serializations.
            if (other == null) return;
            // Keeps a reference, not a copy, so edits to the baseline object after this call
            // change the results of the comparisons.
            _other = other;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeValue1()
        {
            // With no baseline, or a null baseline Value1, there is nothing to compare, so Value1
            // is written even when it is null.
            if (_other?.Value1 == null) return true;
            // For example, a baseline of "Custom Value 1" and a Value1 of "Custom Value 1" give
            // false, so the property is omitted. A Value1 of "Badge No", or null, gives true and
            // is written.
            return Value1 != _other.Value1;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeValue2()
        {
            if (_other?.Value2 == null) return true;
            return Value2 != _other.Value2;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeValue3()
        {
            if (_other?.Value3 == null) return true;
            return Value3 != _other.Value3;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField1()
        {
            // The Field checks use the same rule as the Value checks; only the property being read
            // changes.
            if (_other?.Field1 == null) return true;
            return Field1 != _other.Field1;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField2()
        {
            if (_other?.Field2 == null) return true;
            return Field2 != _other.Field2;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField3()
        {
            if (_other?.Field3 == null) return true;
            return Field3 != _other.Field3;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField4()
        {
            // Field4's baseline comes from the same stored instance, so one
            // PrepareFlexJsonSerialize call covers all nineteen checks.
            if (_other?.Field4 == null) return true;
            return Field4 != _other.Field4;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField5()
        {
            if (_other?.Field5 == null) return true;
            return Field5 != _other.Field5;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField6()
        {
            if (_other?.Field6 == null) return true;
            return Field6 != _other.Field6;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField7()
        {
            if (_other?.Field7 == null) return true;
            return Field7 != _other.Field7;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField8()
        {
            if (_other?.Field8 == null) return true;
            return Field8 != _other.Field8;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField9()
        {
            if (_other?.Field9 == null) return true;
            return Field9 != _other.Field9;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField10()
        {
            // A Field10 equal to the baseline's non-null Field10 returns false; any other case
            // returns true.
            if (_other?.Field10 == null) return true;
            return Field10 != _other.Field10;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField11()
        {
            if (_other?.Field11 == null) return true;
            return Field11 != _other.Field11;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField12()
        {
            if (_other?.Field12 == null) return true;
            return Field12 != _other.Field12;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField13()
        {
            if (_other?.Field13 == null) return true;
            return Field13 != _other.Field13;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField14()
        {
            if (_other?.Field14 == null) return true;
            return Field14 != _other.Field14;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField15()
        {
            if (_other?.Field15 == null) return true;
            return Field15 != _other.Field15;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeField16()
        {
            // The final check follows the same rule, so adding a property means adding a matching
            // Tenant attribute and a ShouldSerialize method of the same shape.
            if (_other?.Field16 == null) return true;
            return Field16 != _other.Field16;
        }

        #endregion
    }
}
