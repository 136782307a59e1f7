/*
 * Gives derived preprocess classes short helpers that build ValidationFailure objects. The
 * one-argument form records the error under an empty property name, so the error is not tied to
 * any property.
 */
using Flex.Common.Validation;

namespace Flex.Common.Mvc
{
    public abstract class BasePreprocess
    {
        protected ValidationFailure Failure(string errorMessage)
        {
            return new ValidationFailure(string.Empty, errorMessage);
        }

        protected ValidationFailure Failure(string propertyName, string errorMessage)
        {
            return new ValidationFailure(propertyName, errorMessage);
        }

        protected ValidationFailure Failure(string propertyName, string errorMessage, object attemptedValue)
        {
            return new ValidationFailure(propertyName, errorMessage, attemptedValue);
        }

    }
}
