namespace Flex.ChangeTracking
{
    /// <summary>
    /// An object that can report whether it was edited since its values were taken.
    /// </summary>
    public interface IEditTracking
    {
        bool IsChanged { get; }

        bool Track { get; set; }

        EditState EditState { get; set; }
    }
}
