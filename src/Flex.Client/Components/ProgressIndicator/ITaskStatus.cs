namespace Flex.Client.Components.ProgressIndicator
{
    /// <summary>
    /// The ITaskStatus interface is injected as a Cascaded Value  into the <see cref="ProgressIndicator"/> component, and home
    /// component wrapped in the <see cref="Flex.Client.Components.ProgressIndicator.ProgressIndicator"/> component. All child components capable of updating
    /// a progress task indicator simply inject a CascadingValue with the IProgressTaskStatus parameter. The interface is also
    /// passed to any callbacks in <see cref="Flex.Client.Components.ProgressIndicator.ProgressIndicator"/> to enable component indicator updates.
    /// </summary>
    public interface ITaskStatus : IDisposable
    {
        /// <summary>
        /// Read against ProgressMax as a percentage: a value of 25 with a max of 200 is 12.5
        /// percent.
        /// </summary>
        double? ProgressValue { get; set; }
        double? ProgressMax { get; set; }
        string? MainText { get; set; }
        string? Subtext { get; set; }
        Exception? Exception { get; set; }
        void DismissException();
        void FireChanged();
    }
}
