using Flex.EntityFrameworkCore;
using LinqKit;
using System;
using System.Linq.Expressions;

namespace Flex.API.Attributes.Settings
{
    /// <summary>
    /// Defines a sub-attribute that points to configuration settings.
    /// </summary>
    /// <seealso cref="System.Attribute" />
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
    internal class SettingsAttribute : Attribute
    {
        /// <summary>
        /// The defaults keep a bare attribute global, under the general key, with the name still to
        /// be set by the caller.
        /// </summary>
        public SettingsAttribute() { }

        /// <summary>
        /// Gets or sets the settings key. Default is NPowerDRARAVAN General.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public string Key { get; set; } = "NPowerDRARAVAN General";

        /// <summary>
        /// Gets or sets a value indicating whether this setting is a global setting.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this setting is a global setting; otherwise, <c>false</c>.
        /// </value>
        public bool IsGlobal { get; set; } = true;

        /// <summary>
        /// Gets or sets the name of the setting as it is stored in the DRARAVANSetting Table and Cache.
        /// </summary>
        /// <value>
        /// The name of the setting.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// From the existing name, create and return the new setting name to use when saving multi-tenant settings.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns></returns>
        public virtual string SaveSettingName(int? tenantId) => Name;

        /// <summary>
        /// Gets or sets the type of the value converter to convert between a single database setting value and the destination property value.
        /// </summary>
        /// <value>
        /// The type of the value converter.
        /// </value>
        public Type ValueConverter { get; set; }

        /// <summary>
        /// Gets or sets the default value. Used when the value could not be found in the database.
        /// </summary>
        /// <value>
        /// The default value.
        /// </value>
        public object DefaultValue { get; set; }

        #region Searching

        /// <summary>
        /// Creates the basic predicate for searching the database for settings by the settings Key.
        /// </summary>
        /// <returns></returns>
        protected ExpressionStarter<DRARAVANSetting> CreateBasicPredicate()
        {
            // PredicateBuilder.New starts as an empty predicate, so each And narrows it. Every
            // search begins with the key filter.
            ExpressionStarter<DRARAVANSetting> predicate = PredicateBuilder.New<DRARAVANSetting>();

            // The key is matched ignoring case, so "npowerdna general" and "NPowerDRARAVAN General"
            // select the same records.
            predicate = predicate.And(p => string.Equals(p.KeyName, Key, StringComparison.OrdinalIgnoreCase));
            return predicate;
        }

        /// <summary>
        /// Creates the expression for searching the settings cache for a property.
        /// </summary>
        /// <param name="stationName">Name of the station.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="operatorKey">The operator key.</param>
        /// <returns></returns>
        public virtual ExpressionStarter<DRARAVANSetting> SearchPredicateForLoad(string stationName = null, int? tenantId = null, Guid? operatorKey = null)
        {
            // A global setting is read only from the GLOBALDNA station row, so the station and
            // tenant arguments are ignored here.
            ExpressionStarter<DRARAVANSetting> predicate = CreateBasicPredicate();

            predicate = predicate.And(p => string.Equals(p.StationName, "GLOBALDNA", StringComparison.OrdinalIgnoreCase));
            predicate = predicate.And(p => string.Equals(p.SettingName, Name, StringComparison.OrdinalIgnoreCase));
            // Only rows with no operator key match, which keeps operator-specific copies out of
            // global lookups.
            predicate = predicate.And(p => p.OperatorKey == null);

            return predicate;
        }

        /// <summary>
        /// Creates the expression for searching the database for a setting.
        /// </summary>
        /// <param name="stationName">Name of the station.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="operatorKey">The operator key.</param>
        /// <returns></returns>
        public virtual ExpressionStarter<DRARAVANSetting> SearchPredicateForUpdate(string stationName = null, int? tenantId = null, Guid? operatorKey = null)
        {
            // This uses the same filter as the load, so an update touches exactly the row that a
            // load would read.
            ExpressionStarter<DRARAVANSetting> predicate = CreateBasicPredicate();

            predicate = predicate.And(p => string.Equals(p.StationName, "GLOBALDNA", StringComparison.OrdinalIgnoreCase));
            predicate = predicate.And(p => string.Equals(p.SettingName, Name, StringComparison.OrdinalIgnoreCase));
            predicate = predicate.And(p => p.OperatorKey == null);

            return predicate;
        }

        #endregion
    }
}
