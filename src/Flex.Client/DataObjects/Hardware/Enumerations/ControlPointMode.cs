/*
 * Control point commands: deactivate, activate, momentary or pulse, numbered from zero.
 */
namespace Flex.Client.DataObjects.Hardware.Enumerations;

public enum ControlPointMode
{
    Deactivate,
    Activate,
    Momentary,
    Pulse,
}
