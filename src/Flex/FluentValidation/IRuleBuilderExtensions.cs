using System;
using FluentValidation;
using Flex.API.SharedValidators;
using Microsoft.Extensions.DependencyInjection;

namespace FluentValidation
{
    /// <summary>
    /// These helpers build a validator when the rule is defined, so each call resolves or creates
    /// its validator once per rule, not once per validated object.
    /// </summary>
    public static class IRuleBuilderExtensions
    {
        ///<summary>
        /// Creates a new validator of type <typeparamref name="TValidator"/>
        /// and uses it to validate the property.
        /// </summary>
        /// <param name="ruleBuilder">Current rule builder</param>
        /// <param name="serviceProvider">Current service provider</param>
        public static IRuleBuilderOptions<T, TProperty> UseValidator<T, TProperty, TValidator>(this IRuleBuilder<T, TProperty> ruleBuilder, IServiceProvider serviceProvider) where TValidator : class, IValidator<TProperty>
        {
            // GetServiceOrCreateInstance returns a registered TValidator if there is one;
            // otherwise it constructs one and fills its constructor arguments from the provider.
            var validator = ActivatorUtilities.GetServiceOrCreateInstance<TValidator>(serviceProvider);
            return ruleBuilder.SetValidator(validator);
        }

        ///<summary>
        /// Creates a new validator of type <typeparamref name="CardFormats"/>
        /// and uses it to validate the Accepted Credential String
        /// </summary>
        /// <param name="ruleBuilder">Current rule builder</param>
        /// <param name="serviceProvider">Current service provider</param>
        /// <param name="allowMagstripe">If Credential string can include Magstripe Formats</param>
        public static IRuleBuilderOptions<T, TProperty> CardFormats<T, TProperty>(this IRuleBuilder<T, TProperty> ruleBuilder, IServiceProvider serviceProvider, bool allowMagstripe)
        {
            // If this validator type is registered, any instance the provider returns may be
            // shared, so setting AllowMagStripe on it would also affect other rules using that
            // same instance.
            var validator = ActivatorUtilities.GetServiceOrCreateInstance<CardFormatsValidator<T, TProperty>>(serviceProvider);
            // This must be set before SetValidator takes the validator; the flag is read when a
            // value is validated, not here.
            validator.AllowMagStripe = allowMagstripe;
            return ruleBuilder.SetValidator(validator);
        }

        ///<summary>
        /// Creates a new validator of type <typeparamref name="TimeScheduleSet"/>
        /// and uses it to validate the property.
        /// </summary>
        /// <param name="ruleBuilder">Current rule builder</param>
        /// <param name="serviceProvider">Current service provider</param>
        public static IRuleBuilderOptions<T, TProperty> TimeScheduleSet<T, TProperty>(this IRuleBuilder<T, TProperty> ruleBuilder, IServiceProvider serviceProvider)
        {
            // The validator is typed on the owning model T as well as the property, so it can read
            // the parent object while checking the property.
            var validator = ActivatorUtilities.GetServiceOrCreateInstance<TimeScheduleSetValidator<T, TProperty>>(serviceProvider);
            return ruleBuilder.SetValidator(validator);
        }

        ///<summary>
        /// Creates a new validator of type <typeparamref name="HolidaySet"/>
        /// and uses it to validate the property.
        /// </summary>
        /// <param name="ruleBuilder">Current rule builder</param>
        /// <param name="serviceProvider">Current service provider</param>
        public static IRuleBuilderOptions<T, TProperty> HolidaySet<T, TProperty>(this IRuleBuilder<T, TProperty> ruleBuilder, IServiceProvider serviceProvider)
        {
            var validator = ActivatorUtilities.GetServiceOrCreateInstance<HolidaySetValidator<T, TProperty>>(serviceProvider);
            return ruleBuilder.SetValidator(validator);
        }
        
        ///<summary>
        /// Creates a new validator of type <typeparamref name="HostBasedMacro"/>
        /// and uses it to validate the property.
        /// </summary>
        /// <param name="ruleBuilder">Current rule builder</param>
        /// <param name="serviceProvider">Current service provider</param>
        public static IRuleBuilderOptions<T, TProperty> HostBasedMacro<T, TProperty>(this IRuleBuilder<T, TProperty> ruleBuilder, IServiceProvider serviceProvider)
        {
            // Resolved the same way as the other shared validators; registering it in DI replaces
            // the fresh instance with the registered one.
            var validator = ActivatorUtilities.GetServiceOrCreateInstance<HostBasedMacroValidator<T, TProperty>>(serviceProvider);
            return ruleBuilder.SetValidator(validator);
        }
        
        ///<summary>
        /// Creates a new validator of type <typeparamref name="PersonnelTenants"/>
        /// and uses it to validate the property.
        /// </summary>
        /// <param name="ruleBuilder">Current rule builder</param>
        /// <param name="serviceProvider">Current service provider</param>
        public static IRuleBuilderOptions<T, TProperty> PersonnelTenants<T, TProperty>(this IRuleBuilder<T, TProperty> ruleBuilder, IServiceProvider serviceProvider)
        {
            // This overload handles reference and non-nullable properties; the overload below
            // covers nullable value types.
            var validator = ActivatorUtilities.GetServiceOrCreateInstance<PersonnelTenantValidator<T, TProperty>>(serviceProvider);
            return ruleBuilder.SetValidator(validator);
        }

        ///<summary>
        /// Creates a new validator of type <typeparamref name="PersonnelTenants"/>
        /// and uses it to validate the property.
        /// </summary>
        /// <param name="ruleBuilder">Current rule builder</param>
        /// <param name="serviceProvider">Current service provider</param>
        public static IRuleBuilderOptions<T, Nullable<TProperty>> PersonnelTenants<T, TProperty>(this IRuleBuilder<T, Nullable<TProperty>> ruleBuilder, IServiceProvider serviceProvider) where TProperty : struct
        {
            // The validator is typed on the underlying struct TProperty, while the rule is on
            // Nullable<TProperty>; SetValidator is given it against the nullable property.
            var validator = ActivatorUtilities.GetServiceOrCreateInstance<PersonnelTenantValidator<T, TProperty>>(serviceProvider);
            return ruleBuilder.SetValidator(validator);
        }
    }
}
