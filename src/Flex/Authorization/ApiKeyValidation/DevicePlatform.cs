namespace Flex.Authorization.ApiKeyValidation
{
    /// <summary>
    /// The platform of the device an API key was issued to ("DP" in the key); kept as its number,
    /// as FlexDevice.DevicePlatform stores it.
    /// </summary>
    public enum DevicePlatform
    {
        Unknown = 0
    }
}
