/*
 * Registers one PipeServer singleton and resolves both IPipeServer<InteropMessage> and
 * IHostedService to that same instance. As a result, messages sent through the interface reach the
 * clients that the hosted service accepted.
 */
using Flex.NamedPipe.Interfaces;
using Flex.NamedPipe.Messages;
using Gurock.SmartInspect;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Flex.NamedPipe;

public static class PipeServerServiceCollectionExtension
{
    /// <summary>
    /// Registers the relay's named pipe server of that name, started with the host.
    /// </summary>
    public static IServiceCollection AddPipeServer(this IServiceCollection services, string pipeName)
    {
        services.AddSingleton(p => new PipeServer(pipeName, p.GetRequiredService<IServiceScopeFactory>(), p.GetRequiredService<ISession<PipeServer>>()));
        // Forwarding to the existing registration, instead of constructing a second server, keeps
        // a single client map.
        services.AddSingleton<IPipeServer<InteropMessage>>(p => p.GetRequiredService<PipeServer>());
        services.AddSingleton<IHostedService>(p => p.GetRequiredService<PipeServer>());
        return services;
    }
}
