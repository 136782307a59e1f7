/*
 * Which side of a floor, front or rear; Front is the default.
 */
namespace Flex.Client.DataObjects.Hardware.Enumerations;

public enum FloorSide
{
    Front,
    Rear
}
