/*
 * Shell view model that holds the busy flag pages set during long runs, plus the navigation view
 * model created once here.
 */
using DevExpress.Mvvm.DataAnnotations;

namespace FlexibleAssistant.ViewModels
{
	public class MainViewModel
	{
		#region ctor

		public MainViewModel()
		{
			NavigationViewModel = new NavigationViewModel();
		}

		#endregion

		#region Properties

		public virtual bool IsBusy { get; set; }

		public virtual NavigationViewModel NavigationViewModel { get; protected set; }

		#endregion
	}
}
