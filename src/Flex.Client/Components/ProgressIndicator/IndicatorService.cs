/*
 * Keeps at most one task status per context string and notifies the handlers registered for that
 * exact context whenever it changes. StartTaskAsync stores the status, notifies, runs the caller's
 * action, then removes the status and notifies again. The status object can also send notices
 * itself through FireChanged. Tasks and subscribers are locked separately, and handlers run
 * outside both locks.
 */
namespace Flex.Client.Components.ProgressIndicator;

/// <summary>
/// Runs the tasks that the indicators show, one current task per context, and tells the
/// subscribers of a context each time its task changes.
/// </summary>
public class IndicatorService : IIndicatorService
{
    private readonly Dictionary<string, TaskStatus> _tasks = new();
    private readonly List<(string Context, Func<string?, ITaskStatus, Task> Action)> _subscribers = new();

    public IndicatorOptions Options { get; set; } = new();

    public ITaskStatus this[string context]
    {
        get
        {
            // A null context reads as the empty string, as StartTaskAsync stores it; an idle
            // context yields null.
            lock (_tasks)
                return _tasks.TryGetValue(context ?? string.Empty, out var task) ? task : null!;
        }
    }

    public async Task StartTaskAsync(Func<ITaskStatus, Task> action, string? context = "", string? mainText = null, string? subtext = null)
    {
        context ??= string.Empty;
        using var task = new TaskStatus(this, context) { MainText = mainText, Subtext = subtext };
        // A second start on the same context replaces the entry, though the first task keeps
        // running.
        lock (_tasks)
            _tasks[context] = task;
        await NotifyAsync(context, task);
        try
        {
            await action(task);
        }
        finally
        {
            // The entry is removed only if it is still this task, so a newer task on the context
            // stays visible.
            lock (_tasks)
                if (_tasks.TryGetValue(context, out var current) && ReferenceEquals(current, task))
                    _tasks.Remove(context);
            await NotifyAsync(context, task);
        }
    }

    public void SubscribeToTaskProgressChanged(string? context, Func<string?, ITaskStatus, Task> action)
    {
        lock (_subscribers)
            _subscribers.Add((context ?? string.Empty, action));
    }

    public void UnsubscribeFromTaskProgressChanged(string? context, Func<string?, ITaskStatus, Task> action)
    {
        lock (_subscribers)
            _subscribers.Remove((context ?? string.Empty, action));
    }

    internal async Task NotifyAsync(string context, ITaskStatus task)
    {
        List<Func<string?, ITaskStatus, Task>> actions;
        // Handlers are copied under the lock and awaited one at a time outside it, so a handler
        // can subscribe or unsubscribe safely.
        lock (_subscribers)
            actions = _subscribers.Where(p => p.Context == context).Select(p => p.Action).ToList();
        foreach (var action in actions)
            await action(context, task);
    }

    private sealed class TaskStatus : ITaskStatus
    {
        private readonly IndicatorService _service;
        private readonly string _context;

        public TaskStatus(IndicatorService service, string context) => (_service, _context) = (service, context);

        public double? ProgressValue { get; set; }
        public double? ProgressMax { get; set; }
        public string? MainText { get; set; }
        public string? Subtext { get; set; }
        public Exception? Exception { get; set; }

        public void DismissException()
        {
            Exception = null;
            FireChanged();
        }

        /// <summary>
        /// The notification is not awaited, so this returns before the handlers finish.
        /// </summary>
        public void FireChanged() => _ = _service.NotifyAsync(_context, this);

        public void Dispose()
        {
        }
    }
}
