/*
 * Enumerates address modes, with explicit numeric values zero through two.
 */
using AutoMapper;

namespace Flex.Hardware.Mercury.DataObjects.Enumerations
{
    public enum AddressMode
    {
        ControllerDhcp = 0,
        PublicDhcp = 1,
        Static = 2
    }
}
