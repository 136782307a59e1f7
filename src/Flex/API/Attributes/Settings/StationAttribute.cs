using Flex.EntityFrameworkCore;
using LinqKit;
using System;

namespace Flex.API.Attributes.Settings
{
    /// <summary>
    /// A station setting is not global. The load filters by station only when a station name is
    /// given.
    /// </summary>
    internal class StationAttribute : SettingsAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StationAttribute"/> class.
        /// </summary>
        public StationAttribute() { IsGlobal = false; }

        /// <summary>
        /// Creates the expression for searching the settings cache for a station-level property.
        /// </summary>
        /// <param name="stationName">Name of the station.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="operatorKey">The operator key.</param>
        /// <returns></returns>
        public override ExpressionStarter<DRARAVANSetting> SearchPredicateForLoad(string stationName = null, int? tenantId = null, Guid? operatorKey = null)
        {
            ExpressionStarter<DRARAVANSetting> predicate = CreateBasicPredicate();

            predicate = predicate.And(p => string.Equals(p.SettingName, Name, StringComparison.OrdinalIgnoreCase));
            // With a null or empty station name, the station condition is dropped and rows from
            // every station with this name match.
            if (!string.IsNullOrEmpty(stationName))
            {
                predicate = predicate.And(p => string.Equals(p.StationName, stationName, StringComparison.OrdinalIgnoreCase));
            }
            predicate = predicate.And(p => p.OperatorKey == null);

            return predicate;
        }

        /// <summary>
        /// Creates the expression for searching the database for a station-level setting.
        /// </summary>
        /// <param name="stationName">Name of the station.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="operatorKey">The operator key.</param>
        /// <returns></returns>
        public override ExpressionStarter<DRARAVANSetting> SearchPredicateForUpdate(string stationName = null, int? tenantId = null, Guid? operatorKey = null)
        {
            // An update touches the row of the station that a load would read.
            return SearchPredicateForLoad(stationName, tenantId, operatorKey);
        }
    }
}
