/*
 * Gives SignalR hubs the same JSend bodies, returned as plain response objects with no HTTP
 * status. A not-found result is a fail body and looks the same as JSendBadRequest(string); the
 * internal error carries code 500 and no data.
 */
using Flex.Common.JSend.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;

namespace Flex.Common.JSend.SignalR
{
    /// <summary>
    /// A hub whose method results are JSend bodies.
    /// </summary>
    public abstract class JSendHub : Hub
    {
        protected IJSendResponse JSendOk<T>(T data) => new SuccessResponse<T>(data);

        protected IJSendResponse JSendBadRequest(string message) => new FailResponse<string>(message);

        protected IJSendResponse JSendBadRequest<T>(T data) => new FailResponse<T>(data);

        protected IJSendResponse JSendNotFound(string message) => new FailResponse<string>(message);

        protected IJSendResponse JSendInternalServerError() =>
            new ErrorResponse<string>("An internal server error occurred", StatusCodes.Status500InternalServerError);
    }
}
