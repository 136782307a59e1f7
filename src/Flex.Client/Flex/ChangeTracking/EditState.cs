namespace Flex.ChangeTracking
{
    /// <summary>
    /// The edit state of a tracked object. The files name the same states in several words, so
    /// those words stand for the same values.
    /// </summary>
    public enum EditState
    {
        Unchanged,
        New,
        Modified,
        Deleted,

        None = Unchanged,
        UnChanged = Unchanged,
        Unaltered = Unchanged,
        Unmodified = Unchanged,
        Added = New,
        Insert = New,
        Edited = Modified
    }
}
