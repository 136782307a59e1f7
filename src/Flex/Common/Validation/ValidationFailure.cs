namespace Flex.Common.Validation
{
    /// <summary>
    /// A validation failure of the preprocessing rules. The property names ERROR_MESSAGE and
    /// WARNING_MESSAGE mark failures that concern the whole request rather than one field.
    /// </summary>
    public class ValidationFailure : FluentValidation.Results.ValidationFailure
    {
        public const string ERROR_MESSAGE = "ErrorMessage";
        public const string WARNING_MESSAGE = "WarningMessage";

        public ValidationFailure()
        {
        }

        public ValidationFailure(string propertyName, string errorMessage) : base(propertyName, errorMessage)
        {
        }

        public ValidationFailure(string propertyName, string errorMessage, object attemptedValue)
            : base(propertyName, errorMessage, attemptedValue)
        {
        }

        /// <summary>
        /// Values that name what failed (the key of the item that cannot be assigned, ...).
        /// </summary>
        public Dictionary<string, object> AdditionalData { get; } = new();

        /// <summary>
        /// The value that the message asks about (the time schedule to sync to, ...).
        /// </summary>
        public object FormattedMessageArguments { get; set; }
    }
}
