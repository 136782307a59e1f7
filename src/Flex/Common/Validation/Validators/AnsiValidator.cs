using FluentValidation;
using FluentValidation.Validators;

namespace Flex.Common.Validation.Validators
{
    /// <summary>
    /// Passes null and strings whose characters all fit in one byte (the ANSI range).
    /// </summary>
    public class AnsiValidator<T, TProperty> : PropertyValidator<T, TProperty>
    {
        public override string Name => "AnsiValidator";

        protected override string GetDefaultMessageTemplate(string errorCode) =>
            "'{PropertyName}' must contain only ANSI characters";

        public override bool IsValid(ValidationContext<T> context, TProperty propertyValue) =>
            propertyValue is not string value || value.All(p => p <= '\u00FF');
    }
}
