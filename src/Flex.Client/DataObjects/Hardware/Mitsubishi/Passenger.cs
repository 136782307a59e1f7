/*
 * Passenger categories: normal, handicapped, VIP or management; Normal is the default.
 */
namespace Flex.Client.DataObjects.Hardware.Mitsubishi;

public enum Passenger
{
    Normal,
    Handicapped,
    Vip,
    Management
}
