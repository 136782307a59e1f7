namespace Flex.Authorization.ApiKeyValidation
{
    /// <summary>
    /// The kind of device an API key was issued to ("Dt" in the key); kept as its number, as
    /// FlexDevice.DeviceType stores it.
    /// </summary>
    public enum DeviceType
    {
        Unknown = 0
    }
}
