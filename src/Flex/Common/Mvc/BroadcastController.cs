using System.Linq.Expressions;
using Flex.Common.MVC;
using Flex.SignalR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.Common.Mvc
{
    /// <summary>
    /// A controller that tells the clients of the system hub about its changes, as
    /// <see cref="SignalR.BroadcastHub{THub,TSystem}"/> does for hubs.
    /// </summary>
    public abstract class BroadcastController<THub> : BaseController where THub : class
    {
        /// <summary>
        /// The method name and argument values are read from the expression and sent to every
        /// client of the system hub.
        /// </summary>
        [NonAction]
        protected async Task NotifyAllAsync(Expression<Action<THub>> action)
        {
            if (action.Body is MethodCallExpression methodCallExpression)
            {
                var args = methodCallExpression.Arguments.Select(p => Expression.Lambda(p).Compile().DynamicInvoke()).ToArray();

                await HttpContext.RequestServices.GetRequiredService<IHubContext<SystemHub>>()
                    .Clients.All.SendCoreAsync(methodCallExpression.Method.Name, args);
            }
        }
    }
}
