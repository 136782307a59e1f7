namespace Flex.API.DataObjects
{
    /// <remarks>
    /// Source: PtDataAccessObjects.Structs
    /// </remarks>
    public enum RightType
    {
        /// <summary>
        /// This states how a right's value is expressed.
        /// </summary>
        Boolean = 0,
        ReadWrite = 1,
        Selection = 2
    }
}
