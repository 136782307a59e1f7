using System;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.EntityFrameworkCore.Utils;

public static class ServiceProviderExtensions
{
    /// <summary>
    /// Returns the registered service; when none is registered, a concrete type is built with its
    /// constructor arguments taken from the provider, while an interface or abstract type gives
    /// null.
    /// </summary>
    public static T GetServiceOrCreateInstance<T>(this IServiceProvider provider)
    {
        var service = provider.GetService<T>();
        if (service != null) return service;
        if (typeof(T).IsInterface || typeof(T).IsAbstract) return default;
        return ActivatorUtilities.CreateInstance<T>(provider);
    }
}
