namespace Flex.API.Enumerations
{
    /// <summary>
    /// This structure enumerates event filters.
    /// </summary>
    public enum EventFilter
    {
        /// <summary>
        /// This is not a flags enum. The values are sequential and exclusive.
        /// </summary>
        Access = 0,
        Comm = 1,
        Detailed = 2,
        Operator = 3,
        AccessDenied = 4,
        AccessGranted = 5,
        DoorEvents = 6,

        // The names the UI's recent access widget gives the denied and granted events.
        Event = AccessDenied,
        AccessGrantedtoPerson = AccessGranted
    }
}
