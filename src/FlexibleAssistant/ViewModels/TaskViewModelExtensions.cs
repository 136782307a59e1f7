using Cake.Frosting;
using DevExpress.Mvvm.POCO;
using Flexible.Frosting;

namespace FlexibleAssistant.ViewModels
{
	public static class TaskViewModelExtensions
	{
		/// <summary>
		/// Wraps a frosting task for the applications page.
		/// </summary>
		public static TaskViewModel ToViewModel(this IFrostingTask task, BuildContext context, ApplicationsViewModel parent)
		{
			return ViewModelSource.Create(() => new TaskViewModel(task, context, parent));
		}
	}
}
