/*
 * Enumerates channel kinds; values run contiguously from zero to seven, set explicitly.
 */
using AutoMapper;

namespace Flex.Hardware.Mercury.DataObjects.Enumerations
{
    public enum ChannelType
    {
        Serial = 0,
        DialOut = 1,
        DialIn = 2,
        DialOutAndIn = 3,
        Ethernet = 4,
        Tcp_Ip = 5,
        IpClient = 6,
        RemoteAccess = 7
    }
}
