namespace Flex.Mqtt;

/// <summary>
/// The "Mqtt" section of the settings: the broker that the host's client connects to.
/// </summary>
public class MqttSettings
{
    public string Server { get; set; } = "127.0.0.1";

    public int Port { get; set; } = 1883;
}
