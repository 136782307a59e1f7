using FluentValidation;

namespace FluentValidation
{
    /// <summary>
    /// Static class for implementing custom FluentValidation rules
    /// </summary>
    public static class IRuleBuilderOptions
    {
        /// <summary>
        /// Checks if the property value is not null before running the check
        /// </summary>
        /// <param name="rule">The validation rule being checked</param>
        /// <returns>The validation options</returns>
        public static IRuleBuilderOptions<T, TProperty> WhenNotNull<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, ApplyConditionTo applyConditionTo = ApplyConditionTo.AllValidators)
        {
            // The condition tests the property value, so a null property skips the rule.
            return rule.Configure(config => config.ApplyCondition(p => config.GetPropertyValue(p.InstanceToValidate) != null, applyConditionTo));
        }

        /// <summary>
        /// Checks if the property value is a string that is neither null nor empty before running the check
        /// </summary>
        /// <param name="rule">The validation rule being checked</param>
        /// <returns>The validation options</returns>
        public static IRuleBuilderOptions<T, TProperty> UnlessIsNullOrEmpty<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, ApplyConditionTo applyConditionTo = ApplyConditionTo.AllValidators)
        {
            // A property value that is not a string skips the rule entirely, as do null and empty
            // strings; only a non-empty string value is checked.
            return rule.Configure(config => config.ApplyCondition(p => config.GetPropertyValue(p.InstanceToValidate) is string value && !string.IsNullOrEmpty(value), applyConditionTo));
        }
    }
}
