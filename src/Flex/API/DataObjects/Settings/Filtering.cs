/*
 * Holds one nullable flag and reports whether it differs from a baseline Filtering object, which
 * PrepareFlexJsonSerialize sets before serialization. It reports a difference when there is no
 * baseline, when the baseline's flag is null, or when the two flags differ.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;
using System.ComponentModel;

namespace Flex.API.DataObjects.Settings
{
    public class Filtering : IJsonSerialize<Filtering>
    {
        #region serializer

        private Filtering _other;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(Filtering other)
        {
            if (other == null)
                return;

            _other = other;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeUsesTenantFiltering()
        {
            // A current null against a baseline of false counts as different and is written; false
            // against false is skipped.
            if (_other?.UsesTenantFiltering == null)
                return true;
            return UsesTenantFiltering != _other.UsesTenantFiltering;
        }

        #endregion serializer

        #region settings

        [Settings(ValueConverter = typeof(BoolValueConverter), Name = "Uses Tenant Filtering", DefaultValue = false)]
        public bool? UsesTenantFiltering { get; set; }

        #endregion settings
    }
}
