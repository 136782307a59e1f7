/*
 * Republishes the raw license bytes as a retained message on the flex/license MQTT topic whenever
 * a license message arrives. The publish goes through Throttle with 500 on a static object shared
 * by every instance, and Handle returns at once without waiting for it.
 */
using Flex.Common.Services.Abstractions;
using Flex.Mqtt;
using Flex.Relay.Messages;

using MediatR;

using MQTTnet.Extensions.ManagedClient;

namespace Flex.Relay.Handlers;
public class LicenseMessageHandler : INotificationHandler<LicenseMessage>
{
    private static readonly object _throttle = new object();

    private readonly IManagedMqttClient _client;
    private readonly ILicenseService _license;

    public LicenseMessageHandler(IManagedMqttClient client, ILicenseService license)
    {
        _client = client;
        _license = license;
    }

    public Task Handle(LicenseMessage? notification, CancellationToken cancellationToken)
    {
        _throttle.Throttle(500, _ =>
        {
            var data = _license.RawBytes();
            _client.EnqueueAsync(p => p.WithTopic("flex/license").WithPayload(data).WithRetainFlag());
        });

        return Task.CompletedTask;
    }
}
