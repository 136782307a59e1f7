/*
 * Empty view model; MainViewModel creates one instance in its constructor.
 */
namespace FlexibleAssistant.ViewModels
{
	public class NavigationViewModel
	{
	}
}
