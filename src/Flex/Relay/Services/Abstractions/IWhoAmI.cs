namespace Flex.Relay.Services.Abstractions;

/// <summary>
/// The site driver record of the machine that the relay runs on.
/// </summary>
public interface IWhoAmI
{
    Guid UniqueKey { get; }

    string Name { get; }

    string Description { get; }

    bool Enabled { get; }
}
