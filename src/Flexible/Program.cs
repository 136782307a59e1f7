using Flex.Common.Native;
using Flexible.Frosting;
using Flexible.Frosting.CustomImplementation;
using Flexible.Nuget;
using Flexible.Utility;
using Gurock.SmartInspect;
using Microsoft.Extensions.DependencyInjection;
using Spectre.Console;
using System.Reflection;

namespace Flexible;

/// <summary>
/// Program entry point.
/// </summary>
internal static class Program
{
	/// <summary>
	/// Entry point: enters a SmartInspect process scope, prints version info, picks online or local
	/// package mode, then runs the Cake host only when elevated.
	/// </summary>
	private static void Main(String[] args)
	{
		SiAuto.Main.EnterProcess("Flexible");
		try
		{
			// Always enable SmartInspect trace. Can be disable with SiAuto.Si.Enabled=false
			SiAuto.Si.Enabled = true;

			Environment.SetEnvironmentVariable("DOTNET_CLI_TELEMETRY_OPTOUT", "1");

			// Write some application information to the console
			AnsiConsole.MarkupLine("[aqua]Flexible[/]");
			AnsiConsole.MarkupLine("Version [yellow]{0}[/]", Assembly.GetExecutingAssembly().GetName().Version);

			AnsiConsole.WriteLine();

			List<String> arguments = new List<String>(args);
			List<(String Setting, String Value)> settings = new();
			// Case-insensitive match; only the exact token "--local" counts.
			Boolean local = arguments.Any(p => p.ToLower() is "--local");
			if (NetworkUtils.HasInternetAccess() && !local)
			{
				AnsiConsole.MarkupLine("[[[bold green]✓[/]]] Internet access is available.");
			}
			else
			{
				if (local)
				{
					AnsiConsole.MarkupLine("Forced local packages");
				}
				else
				{
					AnsiConsole.MarkupLine("[[[bold red]X[/]]] Internet access is not available.");
				}
				// Offline mode requires this shared package store; without its sleet index file
				// the run aborts before Cake starts.
				// The same folder as NugetPackages.Local.Source, which the tasks read in local mode.
				String packages = NugetPackages.Local.Source;
				String indexPath = Path.Combine(packages, "sleet.packageindex.json");
				if (!File.Exists(indexPath))
				{
					AnsiConsole.MarkupLine("Packages [[{0}]]", packages);
					AnsiConsole.MarkupLine("[bold red]Missing packages.[/]");
					return;
				}
				// Points Cake's NuGet resolution at the local store instead of the online feed.
				Environment.SetEnvironmentVariable("CAKE_NUGET_SOURCE", packages);
				settings.Add(("NuGet_Source", packages));

				// When offline was detected rather than forced, "--local" is appended so the Cake
				// tasks also see local mode.
				if (!local)
				{
					arguments.Add("--local");
				}
				AnsiConsole.MarkupLine("NUGET_SOURCE [blue]{0}[/]", packages);
			}

			// Write some application information to the console
			AnsiConsole.MarkupLine("Parameters [blue][[{0}]][/]", String.Join(", ", arguments));


			// Build the context.
			// UacHelper reads Windows tokens; on Linux root counts as elevated.
			if (OperatingSystem.IsWindows() ? UacHelper.IsProcessElevated : Environment.IsPrivilegedProcess)
			{
				var host = CakeHost.Create(arguments.ToArray())
				.ConfigureServices(p => p.AddSingleton<Cake.Core.IConsole, Cake.Core.CakeConsole>())
				.UseContext<BuildContext>();
				// Settings are applied after host creation; the list is empty when online.
				settings.ForEach(p => host.UseCakeSetting(p.Setting, p.Value));

				Environment.ExitCode = host.Run();
			}
			else
			{
				AnsiConsole.MarkupLine("[bold red]Command must be elevated to run.[/]");
			}
		}
		catch (Exception exc)
		{
			// Exceptions are logged to SmartInspect only, not shown on the console.
			SiAuto.Main.LogException(exc);
		}
		finally
		{
			SiAuto.Main.LeaveProcess("Flexible");
		}
	}
}
