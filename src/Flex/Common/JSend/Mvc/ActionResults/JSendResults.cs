/*
 * Builds MVC action results that carry JSend responses: JSendResult sets the HTTP status code, and
 * the subclasses wrap success, error and validation-fail bodies. The validation results turn
 * either MVC model state or FluentValidation failures into a dictionary from property name to
 * messages.
 */
using System.Net;
using Flex.Common.JSend.Responses;
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Flex.Common.JSend.Mvc.ActionResults
{
    /// <summary>
    /// Writes a JSend body with the status code that its kind implies (success 200, fail 400,
    /// error 500) unless one is given.
    /// </summary>
    public class JSendResult : ObjectResult
    {
        public JSendResult(IJSendResponse response, HttpStatusCode? statusCode = null) : base(response)
        {
            // A given status code wins. Otherwise the response's Status picks it, and any status
            // other than success or fail gives 500.
            StatusCode = (int?)statusCode ?? response.Status switch
            {
                "success" => StatusCodes.Status200OK,
                "fail" => StatusCodes.Status400BadRequest,
                _ => StatusCodes.Status500InternalServerError
            };
        }
    }

    public class OkResult<T> : JSendResult
    {
        public OkResult(T data) : base(new SuccessResponse<T>(data), HttpStatusCode.OK)
        {
        }
    }

    public class InternalServerErrorResult<T> : JSendResult
    {
        public InternalServerErrorResult(string message, int code, T data)
            : base(new ErrorResponse<T>(message, code, data), HttpStatusCode.InternalServerError)
        {
        }
    }
}

namespace Flex.Common.Validation
{
    using Flex.Common.JSend.Mvc.ActionResults;

    /// <summary>
    /// A fail response whose data maps each property name to its error messages.
    /// </summary>
    public class ValidationFailedResult : JSendResult
    {
        /// <summary>
        /// Only entries that have errors are kept: model state with Name (one error) and Age (none)
        /// yields just Name with its one message.
        /// </summary>
        public ValidationFailedResult(ModelStateDictionary modelState)
            : base(new FailResponse<Dictionary<string, string[]>>(modelState
                .Where(p => p.Value.Errors.Count > 0)
                .ToDictionary(p => p.Key, p => p.Value.Errors.Select(e => e.ErrorMessage).ToArray())))
        {
        }

        /// <summary>
        /// Failures without a property name are grouped under the empty key, since a dictionary key
        /// cannot be null. Several failures on one property become one array.
        /// </summary>
        public ValidationFailedResult(IEnumerable<FluentValidation.Results.ValidationFailure> failures)
            : base(new FailResponse<Dictionary<string, string[]>>(failures
                .GroupBy(p => p.PropertyName ?? string.Empty)
                .ToDictionary(p => p.Key, p => p.Select(e => e.ErrorMessage).ToArray())))
        {
        }
    }
}
