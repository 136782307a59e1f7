/*
 * Adds rule-builder extensions for string properties, each attaching a new validator instance to
 * the rule and returning the rule options for further chaining.
 */
using Flex.Common.Validation.Validators;
using Flex.Client.Extensions.Validators;


namespace FluentValidation
{
    /// <summary>
    /// Custom static class for implementing additional FluentValidation functions
    /// </summary>
    public static class CustomValidatorExtensions
    {
        public static IRuleBuilderOptions<T, string> AnsiCharacters<T>(this IRuleBuilder<T, string> ruleBuilder) => ruleBuilder.SetValidator(new AnsiValidator<T, string>());
        public static IRuleBuilderOptions<T, string> IsUrl<T>(this IRuleBuilder<T, string> ruleBuilder) => ruleBuilder.SetValidator(new UrlValidator<T, string>());
        /// <summary>
        /// The protocol list goes to the validator's constructor; the overload without it uses the
        /// parameterless constructor.
        /// </summary>
        public static IRuleBuilderOptions<T, string> IsUrl<T>(this IRuleBuilder<T, string> ruleBuilder, params string[] allowedProtocols) => ruleBuilder.SetValidator(new UrlValidator<T, string>(allowedProtocols));
    }
}
