using System.Reflection;
using Cake.Frosting;
using Flexible.Frosting.Tasks;

namespace Flexible.Frosting
{
    /// <summary>
    /// Task name and description as Cake reads them (its own readers are internal), plus the names
    /// that the package tasks carry themselves.
    /// </summary>
    public static class FrostingTaskExtensions
    {
        public static string GetTaskName(this IFrostingTask task)
        {
            if (task is PackageTask packageTask)
                return packageTask.Name;
            return task.GetType().GetCustomAttribute<TaskNameAttribute>()?.Name ?? task.GetType().Name;
        }

        public static string GetTaskDescription(this IFrostingTask task)
        {
            if (task is PackageTask packageTask)
                return packageTask.Description;
            return task.GetType().GetCustomAttribute<TaskDescriptionAttribute>()?.Description ?? string.Empty;
        }
    }
}
