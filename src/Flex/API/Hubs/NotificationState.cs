namespace Flex.API.Hubs
{
    public enum NotificationState
    {
        /// <summary>
        /// Added, Deleted and Edited are implicitly 1, 2 and 3, so reordering changes their values.
        /// </summary>
        None = 0,
        Added,
        Deleted,
        Edited,

        // The names the hardware part notifies under.
        New = Added,
        UPDATED = Edited
    }
}
