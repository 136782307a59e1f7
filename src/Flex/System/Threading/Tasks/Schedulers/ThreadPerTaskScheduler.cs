/*
 * Runs each queued task on its own new background thread and allows inline execution. It keeps no
 * queue, so it reports none scheduled.
 */
namespace System.Threading.Tasks.Schedulers;

public class ThreadPerTaskScheduler : TaskScheduler
{
    protected override IEnumerable<Task> GetScheduledTasks()
    {
        return Enumerable.Empty<Task>();
    }

    protected override void QueueTask(Task task)
    {
        new Thread(() => TryExecuteTask(task)) { IsBackground = true }.Start();
    }

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
    {
        return TryExecuteTask(task);
    }
}
