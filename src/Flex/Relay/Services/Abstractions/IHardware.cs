/*
 * Describes one hardware item by address, key, type and description, with an optional parent link.
 */
namespace Flex.Relay.Services.Abstractions;

public interface IHardware
{
    string Address { get; }

    Guid? UniqueKey { get; }

    /// <summary>
    /// "source system:kind", e.g. "0:Door".
    /// </summary>
    string Type { get; }

    string Description { get; }

    Guid? ParentKey { get; }

    string ParentType { get; }
}
