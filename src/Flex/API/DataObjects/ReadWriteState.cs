namespace Flex.API.DataObjects
{
    /// <summary>
    /// For a UI control/RightsByItem object, is Read (ReadOnly), Read and Write (ReadWrite) or neither of those values (None).
    /// </summary>
    /// <remarks>
    /// Source: PtDataAccessObjects.Structs
    /// </remarks>
    public enum ReadWriteState 
    {
        /// <summary>
        /// Zero means no access, and the values rise from ReadOnly to ReadWrite.
        /// </summary>
        None = 0,
        ReadOnly = 1,
        ReadWrite = 2
    }
}
