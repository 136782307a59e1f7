using Flex.EntityFrameworkCore;
using LinqKit;
using System;

namespace Flex.API.Attributes.Settings
{
    /// <summary>
    /// Defines a tenant based setting and allows alternate database setting names for multi-tenant receivers.
    /// </summary>
    /// <seealso cref="Flex.API.Attributes.Settings.SettingsAttribute" />
    internal class TenantAttribute : SettingsAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TenantAttribute"/> class.
        /// </summary>
        public TenantAttribute() { }

        /// <summary>
        /// Gets or sets the tenant specific name of the configuration.
        /// </summary>
        /// <value>
        /// The name of the tenant.
        /// </value>
        public string TenantName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include the base database settings if not tenant specific.
        /// </summary>
        /// <remark>
        ///   If false, no tenant settings means no info available
        ///   If true, falls back to SETTING_NAME rather then using TENANT_NAME
        /// </remark>
        /// <value>
        ///   <c>true</c> if [include base setting]; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeBaseSetting { get; set; } = true;

        /// <summary>
        /// From the existing name, create and return the new setting name to use when saving multi-tenant settings.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns></returns>
        public override string SaveSettingName(int? tenantId = null)
        {
            // The TenantName template is filled in. For example, "{name}_T{tenantIndex}" with Name
            // "Foo" and tenant 3 gives "Foo_T3". TenantName must be set whenever a tenant id is
            // passed.
            if (tenantId is not null)
            {
                return TenantName.Replace("{name}", Name).Replace("{tenantIndex}", $"{tenantId}");
            }

            // Without a tenant, the base name is used, the same as for a plain setting.
            return Name;
        }

        /// <summary>
        /// Creates the expression for searching the settings cache for a tenant property.
        /// </summary>
        /// <param name="stationName">Name of the station.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="operatorKey">The operator key.</param>
        /// <returns></returns>
        public override ExpressionStarter<DRARAVANSetting> SearchPredicateForLoad(string stationName = null, int? tenantId = null, Guid? operatorKey = null)
        {
            ExpressionStarter<DRARAVANSetting> predicate = CreateBasicPredicate();

            predicate = predicate.And(p => string.Equals(p.StationName, "GLOBALDNA", StringComparison.OrdinalIgnoreCase));
            // With a tenant, the tenant-specific name is looked up. The base name is accepted as
            // well only when IncludeBaseSetting is true.
            if (tenantId is not null)
            {
                if (IncludeBaseSetting)
                {
                    // Both rows can match here, so the caller must choose between the tenant row
                    // and the base row.
                    predicate = predicate.And(p => string.Equals(p.SettingName, SaveSettingName(tenantId), StringComparison.OrdinalIgnoreCase)
                                                || string.Equals(p.SettingName, Name, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    predicate = predicate.And(p => string.Equals(p.SettingName, SaveSettingName(tenantId), StringComparison.OrdinalIgnoreCase));
                }
            }
            else
            {
                // With no tenant, only the base-named row is read.
                predicate = predicate.And(p => string.Equals(p.SettingName, Name, StringComparison.OrdinalIgnoreCase));
            }
            predicate = predicate.And(p => p.OperatorKey == null);

            return predicate;
        }

        /// <summary>
        /// Creates the expression for searching the database for a tenant setting.
        /// </summary>
        /// <param name="stationName">Name of the station.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="operatorKey">The operator key.</param>
        /// <returns></returns>
        public override ExpressionStarter<DRARAVANSetting> SearchPredicateForUpdate(string stationName = null, int? tenantId = null, Guid? operatorKey = null)
        {
            // The update matches one exact name, either tenant or base, and never the fallback.
            // Unlike the load, it does not filter on operator key.
            ExpressionStarter<DRARAVANSetting> predicate = CreateBasicPredicate();

            predicate = predicate.And(p => string.Equals(p.StationName, "GLOBALDNA", StringComparison.OrdinalIgnoreCase));
            // The name is computed once here, so the expression captures a plain string rather
            // than a method call.
            string settingName = SaveSettingName(tenantId);
            predicate = predicate.And(p => string.Equals(p.SettingName, settingName, StringComparison.OrdinalIgnoreCase));

            return predicate;
        }
    }
}
