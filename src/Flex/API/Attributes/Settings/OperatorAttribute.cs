/*
 * Marks a per-operator setting that is not global, with rows matched under the fixed station name
 * "!OPERATOR" instead of a real station. The load and update predicates are built the same way:
 * each starts from the base predicate and narrows it by setting name and key, and by operator key
 * when one is given.
 */
using Flex.EntityFrameworkCore;
using LinqKit;
using System;

namespace Flex.API.Attributes.Settings
{
    internal class OperatorAttribute : SettingsAttribute
    {
        public OperatorAttribute()
        {
            IsGlobal = false;
        }

        /// <summary>
        /// The stationName and tenantId arguments are ignored here, and the station, setting name
        /// and key comparisons are all case-insensitive.
        /// </summary>
        public override ExpressionStarter<DRARAVANSetting> SearchPredicateForLoad(string stationName = null, int? tenantId = default, Guid? operatorKey = default)
        {
            var predicate = CreateBasicPredicate();
            predicate = predicate.And(p => string.Equals(p.StationName, "!OPERATOR", StringComparison.OrdinalIgnoreCase));
            predicate = predicate.And(p => string.Equals(p.SettingName, Name, StringComparison.OrdinalIgnoreCase));
            predicate = predicate.And(p => string.Equals(p.KeyName, Key, StringComparison.OrdinalIgnoreCase));
            // Without an operator key, rows for every operator under this name and key match the
            // predicate.
            if (operatorKey.HasValue)
            {
                predicate = predicate.And(p => p.OperatorKey == operatorKey);
            }
            return predicate;
        }

        /// <summary>
        /// Builds the same filter as SearchPredicateForLoad, so an update targets the rows a load
        /// would read.
        /// </summary>
        public override ExpressionStarter<DRARAVANSetting> SearchPredicateForUpdate(string stationName = null, int? tenantId = default, Guid? operatorKey = default)
        {
            var predicate = CreateBasicPredicate();
            predicate = predicate.And(p => string.Equals(p.StationName, "!OPERATOR", StringComparison.OrdinalIgnoreCase));
            predicate = predicate.And(p => string.Equals(p.SettingName, Name, StringComparison.OrdinalIgnoreCase));
            predicate = predicate.And(p => string.Equals(p.KeyName, Key, StringComparison.OrdinalIgnoreCase));
            if (operatorKey.HasValue)
            {
                predicate = predicate.And(p => p.OperatorKey == operatorKey);
            }
            return predicate;
        }
    }
}
