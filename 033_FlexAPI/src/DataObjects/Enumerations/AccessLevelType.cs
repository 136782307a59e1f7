namespace Flex.API.DataObjects.Enumerations
{
    /// <summary>
    /// The possible types of an access level.
    /// </summary>
    public enum AccessLevelType { Legacy = 0, Global = 1, Precision = 2 }
}
