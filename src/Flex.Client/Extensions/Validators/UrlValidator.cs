/*
 * Property validator that accepts a string if it is a well-formed URI. If a protocol list was
 * given, the string must also be an absolute URI whose scheme is in that list. Null values and
 * non-string properties pass, and the constructor that takes protocols swaps in an error message
 * naming them.
 */
using FluentValidation.Validators;
using System;
using System.Linq;
using FluentValidation;

namespace Flex.Client.Extensions.Validators
{
    public class UrlValidator<T,TProperty> : PropertyValidator<T,TProperty>
    {
        private readonly string[] _allowedProtocols;

        public override string Name => "UrlValidator";

        private readonly string _messageTemplate = "'{PropertyName}' must be a valid URL";

        public UrlValidator(string[] allowedProtocols)
        {
            _allowedProtocols = allowedProtocols;
            // Replaces the generic message from the field initializer; the parameterless
            // constructor keeps that message.
            _messageTemplate = "'{PropertyName}' must use one of the following protocols [" + string.Join(", ", allowedProtocols) + "].";
        }

        public UrlValidator()
        {
        }

        protected override string GetDefaultMessageTemplate(string errorCode)
        {
            return _messageTemplate;
        }

        public override bool IsValid(ValidationContext<T> context, TProperty propertyValue)
        {
            // A non-string property value becomes null here and so counts as valid.
            var value = propertyValue as string;
            if (value == null)
                return true;

            return IsValidUrl(value);
        }

        private bool IsValidUrl(string input)
        {
            // check is well formed
            if (string.IsNullOrEmpty(input) || !Uri.IsWellFormedUriString(input, UriKind.RelativeOrAbsolute))
            {
                // Empty strings fail here, unlike null.
                return false;
            }
            // no allowed protocols, forget about the protocol.
            if (_allowedProtocols == null || !_allowedProtocols.Any())
                return true;

            // make sure a valid URI can be created from the input
            // and make sure that the protocol is allowed.
            return Uri.TryCreate(input, UriKind.RelativeOrAbsolute, out Uri uriResult) &&
            uriResult.IsAbsoluteUri &&
            _allowedProtocols.Contains(uriResult.Scheme.ToLower());
        }
    }
}
