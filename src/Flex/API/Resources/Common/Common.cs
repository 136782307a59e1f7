namespace Flex.API.Resources.Common
{
    /// <summary>
    /// Names of the operations that the stores' messages report.
    /// </summary>
    internal static class Operations
    {
        public const string TryAddGroup_Gp = "adding default access level groups";
        public const string TryRemoveGroup_Gp = "removing default access level groups";
    }

    /// <summary>
    /// Texts of the exceptions that the stores throw.
    /// </summary>
    internal static class Exceptions
    {
        public const string KeyMismatch = "The key of the route and the key of the record differ.";
    }
}
