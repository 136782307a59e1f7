namespace Flex.API.DataObjects.Enumerations
{
    /// <summary>
    /// The possible types of an access level.
    /// </summary>
    public enum AccessLevelType { Legacy = 0, Global = 1, Precision = 2,
        // The sub group types of the access level groups that the hardware part lists and makes.
        Main = Legacy, Assets = 3, Daily = 4 }
}
