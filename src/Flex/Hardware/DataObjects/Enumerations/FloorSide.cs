/*
 * Two floor sides; Front is zero and thus the default.
 */
namespace Flex.Hardware.DataObjects.Enumerations
{
    public enum FloorSide
    {
        Front = 0,
        Rear = 1,
    }
}
