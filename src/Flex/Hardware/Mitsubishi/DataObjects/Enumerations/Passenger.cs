namespace Flex.Hardware.Mitsubishi.DataObjects.Enumerations
{
    /// <summary>
    /// The passenger type of a credential, one of the keycard's EFlag1..4.
    /// </summary>
    public enum Passenger
    {
        Normal,
        Handicapped,
        Vip,
        Management
    }
}
