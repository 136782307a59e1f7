using System;
using Microsoft.AspNetCore.SignalR;

namespace Flex.Common.SignalR;

/// <summary>
/// A type used to invoke client-side hub methods for all connected clients in a specific hub.
/// </summary>
public interface IHubContext<THub, T> where T : class
{
    /// <summary>
    /// Gets an object that represents all clients connected to this hub.
    /// </summary>
    IHubClients<T> Clients { get; }
}

/// <summary>
/// A type used to invoke client-side hub methods for all connected clients in a specific hub.
/// </summary>
public class HubContext<THub, T> : IHubContext<THub, T> where T : class where THub : BaseHub<T>
{
    private readonly HubLifetimeManager<THub> _lifetimeManager;
    private readonly IHubClients<T> _clients;

    public HubContext(HubLifetimeManager<THub> lifetimeManager)
    {
        _lifetimeManager = lifetimeManager;

        var assembly = typeof(Hub).Assembly;
        // Builds the framework's internal hub clients and group manager by reflection over one
        // lifetime manager; internal type names must match the SignalR version in use.
        var typeHubClients = assembly.GetType("Microsoft.AspNetCore.SignalR.Internal.HubClients`2").MakeGenericType(typeof(THub), typeof(T));

        var typeGroupManager = assembly.GetType("Microsoft.AspNetCore.SignalR.Internal.GroupManager`1").MakeGenericType(typeof(THub));

        _clients = Activator.CreateInstance(typeHubClients, _lifetimeManager) as IHubClients<T>;
        Groups = Activator.CreateInstance(typeGroupManager, _lifetimeManager) as IGroupManager;
    }

    public IHubClients<T> Clients => _clients;

    /// <summary>
    /// Gets an abstraction that encapsulates the group manager for this hub.
    /// </summary>
    public virtual IGroupManager Groups { get; }
}
