/*
 * Holds five text settings for access level types and writes to JSON only the ones that differ
 * from a baseline instance. PrepareFlexJsonSerialize stores the baseline in _other, and each
 * ShouldSerializeLevelType method reads it. When there is no baseline, or the baseline value is
 * null, the property is written regardless. Calling PrepareFlexJsonSerialize with null keeps any
 * baseline already stored.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;


namespace Flex.API.DataObjects.Settings
{
    public class CustomAccessLevel : IJsonSerialize<CustomAccessLevel>
    {
        #region Properties

        /// <summary>
        /// Property suffixes and the Name numbers both run from 0 to 4, but DefaultValue runs from
        /// 1 to 5. So LevelType0 defaults to "Custom 1" and LevelType4 to "Custom 5".
        /// </summary>
        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Access Level Type 0", DefaultValue = "Custom 1")]
        public string LevelType0 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Access Level Type 1", DefaultValue = "Custom 2")]
        public string LevelType1 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Access Level Type 2", DefaultValue = "Custom 3")]
        public string LevelType2 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Access Level Type 3", DefaultValue = "Custom 4")]
        public string LevelType3 { get; set; }

        [Attributes.Settings.Settings(
            ValueConverter = typeof(StringValueConverter),
            Name = "Custom Access Level Type 4", DefaultValue = "Custom 5")]
        public string LevelType4 { get; set; }

        #endregion

        #region Serialization

        /// <summary>
        /// Baseline for the comparisons below; it remains null until a non-null instance is
        /// prepared.
        /// </summary>
        private CustomAccessLevel _other;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(CustomAccessLevel other)
        {
            // Returns without touching _other, so passing null does not reset an earlier baseline.
            if (other == null) return;
            // Only the reference is kept, so edits to the baseline object made after this call
            // still affect later comparisons.
            _other = other;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeLevelType0()
        {
            // A missing baseline or a null baseline value returns true, so LevelType0 is written
            // even if it is null.
            if (_other?.LevelType0 == null) return true;
            // Equal text returns false and the property is left out. For example, "Custom 1" on
            // both sides gives false, while "Custom 1" against "Guest" gives true.
            return LevelType0 != _other.LevelType0;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeLevelType1()
        {
            if (_other?.LevelType1 == null) return true;
            return LevelType1 != _other.LevelType1;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeLevelType2()
        {
            if (_other?.LevelType2 == null) return true;
            return LevelType2 != _other.LevelType2;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeLevelType3()
        {
            if (_other?.LevelType3 == null) return true;
            return LevelType3 != _other.LevelType3;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool ShouldSerializeLevelType4()
        {
            // The same comparison, applied to the last of the five properties.
            if (_other?.LevelType4 == null) return true;
            return LevelType4 != _other.LevelType4;
        }

        #endregion
    }
}
