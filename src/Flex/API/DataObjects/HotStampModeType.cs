namespace Flex.API.DataObjects
{
    /// <summary>
    /// How a card's hot stamp number relates to its card number (Credential.Mode); the modes above
    /// WiegandNormal carry the facility code in the card number.
    /// </summary>
    public enum HotStampModeType
    {
        WiegandNormal = 0
    }
}
