/*
 * Module names for navigation; each property returns its own name, so Identity returns "Identity".
 */
namespace FlexibleAssistant.ViewModels
{
	public static class Modules
	{
		public static string Applications => nameof(Applications);
		public static string V1Migrate => nameof(V1Migrate);
		public static string Bindings  { get; } = nameof(Bindings);
		public static string Certificate => nameof(Certificate);
		public static string Logging => nameof(Logging);
		public static string Identity    => nameof(Identity);
	}
}
