namespace Flex.Hardware.Engage
{
    public static class Globals
    {
        public static readonly int SourceSystem = 13;

        public static readonly IEnumerable<int> AccessLevelRange = Enumerable.Range(1, 1024);

        /// <summary>
        /// Type keys are prefixed with the source system, so with SourceSystem 13 this reads
        /// "13:Door".
        /// </summary>
        public static readonly string DoorType = $"{Globals.SourceSystem}:Door";

        public static readonly string EngageControllerType = $"{Globals.SourceSystem}:Controller";

        public static readonly string GatewayType = $"{Globals.SourceSystem}:Gateway";

        /// <summary>
        /// The security of a filtering that asks no right of its own.
        /// </summary>
        public static readonly Flex.Privileges.UserRights DefaultSecurity = default;
    }
}
