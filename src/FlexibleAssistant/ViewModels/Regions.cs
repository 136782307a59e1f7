/*
 * Fixed region names returned as constant strings: MainRegion and NavigationRegion.
 */
namespace FlexibleAssistant.ViewModels
{
	public static class Regions
	{
		public static string Main       => "MainRegion";
		public static string Navigation { get; } = "NavigationRegion";
	}
}
