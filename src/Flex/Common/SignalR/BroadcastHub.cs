/*
 * A typed hub that mirrors a client call to every client of a second hub, TSystem. NotifyAsync
 * evaluates the call's arguments and sends them, keyed by method name, through the TSystem hub
 * context. It then invokes the call on the given typed proxy; NotifyOthersAsync passes the proxy
 * for every client except the caller.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.Common.SignalR;

public class BroadcastHub<THub, TSystem> : BaseHub<THub> where TSystem : Hub where THub : class
{
    private IHubContext<TSystem> _systemHub;

    public IHubContext<TSystem> SystemHub
    {
        // Resolved lazily from the request services of the connection's HTTP context and then
        // cached; it is null when no such hub context is registered.
        get => _systemHub ?? (_systemHub = Context.GetHttpContext().RequestServices.GetService<IHubContext<TSystem>>());

        set => _systemHub = value;
    }

    public async Task NotifyAsync(THub hub, Expression<Action<THub>> action)
    {
        // Only a body that is a direct method call is broadcast. Any other lambda skips the
        // broadcast but is still invoked on hub below.
        if (action.Body is MethodCallExpression methodCallExpression)
        {
            // Each argument expression is compiled and run on its own, so captured values are read
            // at this moment. These expressions run again when the whole lambda is invoked below.
            var args = (from expression in methodCallExpression.Arguments let lambda = Expression.Lambda(expression) select lambda.Compile().DynamicInvoke()).ToArray();

            await SystemHub.Clients.All.SendCoreAsync(methodCallExpression.Method.Name, args);
        }

        action.Compile().Invoke(hub);
    }

    public Task NotifyOthersAsync(Expression<Action<THub>> action)
    {
        return NotifyAsync(Clients.Others, action);
    }
}
