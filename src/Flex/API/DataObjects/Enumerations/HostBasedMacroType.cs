namespace Flex.API.DataObjects.Enumerations
{
    /// <summary>
    /// Provides identifiers for the collection of 'other' macros which may appear and be
    /// recognized in output text requests.
    /// </summary>
    /// <seealso cref="Flex.API.DataObjects.HostMacro"/>
    /// <seealso cref="HostMacro.MacroType"/>
    public enum HostBasedMacroType
    {
        /// <summary>
        /// The other values are not defined here. Credential is fixed at 3 and must not be
        /// renumbered.
        /// </summary>
        None = 0,
        Credential = 3
    }
}
