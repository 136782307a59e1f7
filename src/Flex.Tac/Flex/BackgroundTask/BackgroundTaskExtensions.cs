using Flex.Common.PubSub.Services.Abstractions;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Flex.BackgroundTask;

public static class BackgroundTaskExtensions
{
    /// <summary>
    /// Runs the background tasks from the host's start to its stop: the reader of the SmartInspect
    /// pipe, which publishes what the hosts' sessions log on the hub.
    /// </summary>
    public static IApplicationBuilder UseFlexBackgroundTasks(this IApplicationBuilder app, IConfiguration configuration)
    {
        var lifetime = app.ApplicationServices.GetRequiredService<IHostApplicationLifetime>();
        var reader = new PipeReader(app.ApplicationServices.GetRequiredService<IHub>(), new PipeProtocolOptions().Pipename);
        lifetime.ApplicationStarted.Register(() => _ = reader.RunAsync(lifetime.ApplicationStopping));
        return app;
    }
}
