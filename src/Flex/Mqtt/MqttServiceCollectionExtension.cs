using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using MQTTnet.Extensions.ManagedClient;

namespace Flex.Mqtt;

public static class MqttServiceCollectionExtension
{
    /// <summary>
    /// Registers the host's managed MQTT client on the broker of the "Mqtt" settings and the service
    /// that connects it. Each call adds its subscriptions to those of the earlier calls.
    /// </summary>
    public static IServiceCollection AddFlexMqtt(this IServiceCollection services, IConfiguration configuration, Action<IMqttSubscriptionOptions> subscriptions = null)
    {
        services.Configure<MqttSettings>(configuration.GetSection("Mqtt"));
        services.Configure<MqttSubscriptionOptions>(p => subscriptions?.Invoke(p));
        services.TryAddSingleton<IManagedMqttClient, ManagedMqttClient>();
        services.TryAddEnumerable(ServiceDescriptor.Singleton<IHostedService, MqttSubscriptionService>());
        return services;
    }
}
