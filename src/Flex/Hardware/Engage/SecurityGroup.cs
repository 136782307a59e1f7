namespace Flex.Hardware.Engage
{
    /// <summary>
    /// The group of rights whose security level an item's right is taken in.
    /// </summary>
    public enum SecurityGroup
    {
        Hardware
    }
}
