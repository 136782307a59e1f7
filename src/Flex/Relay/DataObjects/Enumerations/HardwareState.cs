/*
 * Declares a single hardware state, the only one AlarmMap's maps set.
 */
namespace Flex.Relay.DataObjects.Enumerations;

public enum HardwareState
{
    Unknown = 0,
}
