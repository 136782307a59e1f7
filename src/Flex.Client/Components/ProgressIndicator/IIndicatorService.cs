namespace Flex.Client.Components.ProgressIndicator
{
    /// <summary>
    /// The display and operation of the <see cref="ProgressIndicator"/> is managed by this service.<br />
    /// A global instance must be injected using <see cref="ProgressIndicatorExtensions.AddProgressIndicatorService(Microsoft.Extensions.DependencyInjection.IServiceCollection)"/>, and the <see cref="ProgressIndicator"/> component must be placed
    /// in the <c>MainLayout.razor</c> file.
    /// </summary>
    public interface IIndicatorService
    {
        /// <summary>
        /// Starts the passed task, displaying the <see cref="ProgressIndicator"/>.<br />
        /// If the options for this library specify that <see cref="IndicatorOptions.ShowTaskStatusText"/> is <see langword="true"/>
        /// then the main text will be auto populated if not supplied and the default subtext will be shown.
        /// </summary>
        /// <param name="action">A callback that takes an instance of <see cref="ITaskStatus"/> as a parameter and returns a disposable task that handles an asynchronous operation.<br />
        /// Within the given callback, the caller can set <see cref="ITaskStatus.MainText"/> or <see cref="ITaskStatus.Subtext"/> with a status update and can use
        /// <see cref="ITaskStatus.ProgressValue"/> and <see cref="ITaskStatus.ProgressMax"/> as necessary to report a percenage based progress of the task.</param>
        /// <param name="context">An optional string that identifies a specific context in which this task is being run. A default value of an empty string will be used on older code that doesn't specify a context as a global context.</param>
        /// <param name="mainText">An optional string that will be displayed as the context for what action is being run. If the ProgressIndicatorOptions specify that ShowTaskStatusText = true (The Default)
        /// and this value is not supplied, a basic status explantion will attempt to be shown instead.</param>
        /// <param name="subtext">An optional string that will be displayed for the sub-description of the current task. This value defaults to "Please wait..." when the ProgressIndicatorOptions specify that ShowTaskStatusText = true (The Default).</param>
        /// <returns>A task that resolves when the whole indicator status completes.</returns>
        Task StartTaskAsync(Func<ITaskStatus, Task> action, string? context = "", string? mainText = null, string? subtext = null);
        /// <summary>
        /// Registers a callback for progress changes in one context; it receives that context and
        /// its status.
        /// </summary>
        void SubscribeToTaskProgressChanged(string? context, Func<string?, ITaskStatus, Task> action);
        /// <summary>
        /// Pass the same context and delegate that were used to subscribe.
        /// </summary>
        void UnsubscribeFromTaskProgressChanged(string? context, Func<string?, ITaskStatus, Task> action);
        /// <summary>
        /// Shared settings such as ShowTaskStatusText that shape what StartTaskAsync displays.
        /// </summary>
        IndicatorOptions Options { get; }
        /// <summary>
        /// Status of the task for the given context; StartTaskAsync defaults to the empty-string
        /// context.
        /// </summary>
        ITaskStatus this[string context] { get; }
    }
}
