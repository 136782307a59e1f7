/*
 * Gives MVC controllers helpers that wrap data in JSend success, fail or error bodies inside a
 * JSendResult, passing an HTTP status where one is given. The shorter not-found and internal-error
 * overloads hand off to the fuller ones, and JSendAjaxResultAsync sends any exception from an
 * action into the internal-error path. JSendCreated writes to the current Response, so it needs a
 * live request.
 */
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.JSend.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Flex.Common.JSend.Mvc
{
    /// <summary>
    /// A controller whose results are JSend bodies.
    /// </summary>
    public abstract class JSendController : Controller
    {
        /// <summary>
        /// NonAction keeps MVC from routing these public helpers as endpoints; this overload still
        /// emits "data": null, because the success body includes null data.
        /// </summary>
        [NonAction]
        public JSendResult JSendOk() => new(new SuccessResponse<object>(null));

        [NonAction]
        public JSendResult JSendOk<T>(T data) => new(new SuccessResponse<T>(data));

        [NonAction]
        public JSendResult JSendPaged<T>(PagedResults<T> results) => new(results);

        [NonAction]
        public JSendResult JSendCreated<T>(string location, T data)
        {
            // The Location header goes onto the live response before the 201 result is built;
            // outside a request there is no Response to write to.
            Response.Headers.Location = location;
            return new JSendResult(new SuccessResponse<T>(data), System.Net.HttpStatusCode.Created);
        }

        [NonAction]
        public JSendResult JSendBadRequest(string message) => new(new FailResponse<string>(message));

        [NonAction]
        public JSendResult JSendBadRequest<T>(T data) => new(new FailResponse<T>(data));

        /// <summary>
        /// A null exception leaves the message alone; otherwise its message follows after one
        /// space, so "Bad input" with "Too long" gives "Bad input Too long".
        /// </summary>
        [NonAction]
        public JSendResult JSendBadRequest(string message, Exception exception) =>
            new(new FailResponse<string>(exception == null ? message : message + " " + exception.Message));

        [NonAction]
        public JSendResult JSendNotFound() => JSendNotFound(null);

        [NonAction]
        public JSendResult JSendNotFound(string message) =>
            new(new FailResponse<string>(message), System.Net.HttpStatusCode.NotFound);

        [NonAction]
        public JSendResult JSendFileNotFound() => JSendNotFound("File not found");

        [NonAction]
        public JSendResult JSendInternalServerError() => JSendInternalServerError(null, "An internal server error occurred");

        /// <summary>
        /// A null exception yields a null message through the null-conditional.
        /// </summary>
        [NonAction]
        public JSendResult JSendInternalServerError(Exception exception) => JSendInternalServerError(exception, exception?.Message);

        /// <summary>
        /// The body carries code 500 and the exception's type name as data; with no exception the
        /// data is null and is left out of the JSON.
        /// </summary>
        [NonAction]
        public JSendResult JSendInternalServerError(Exception exception, string message) =>
            new(new ErrorResponse<string>(message, StatusCodes.Status500InternalServerError, exception?.GetType().Name));

        /// <summary>
        /// Runs the action; an exception becomes an error response with the message built from it.
        /// </summary>
        [NonAction]
        public async Task<IActionResult> JSendAjaxResultAsync(Func<Task<ActionResult>> action, Func<Exception, string> message)
        {
            try
            {
                return await action();
            }
            catch (Exception exception)
            {
                // The message delegate runs inside the catch, so an exception it throws escapes
                // this method.
                return JSendInternalServerError(exception, message(exception));
            }
        }
    }
}
