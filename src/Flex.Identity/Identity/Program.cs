/*
 * Starts the identity web host either in-process or as a Topshelf Windows service. Main first
 * hooks a console printer for unhandled exceptions and writes a default settings file if none
 * exists. It then logs where the process runs. Under Docker or off Windows it runs
 * WebHostServiceFactory directly with no arguments. On Windows it hands the same factory to
 * Topshelf, built with the command-line switches that FilterArgs keeps after dropping Topshelf's
 * own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Spectre.Console;
using Flex.Common.EnvironmentInfo;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Topshelf;
using Topshelf.Builders;

namespace Flex.Identity;
public class Program
{
    private const string ServiceDescription = "Flex Identity Authentication Server";
    private const string ServiceDisplayName = "Flex Identity";
    private const string ServiceName = "PrilaRio.Flex.Identity";

    /// <summary>
    /// Switch names left for Topshelf and kept out of the web host's arguments; FilterArgs compares
    /// them case-sensitively against the parsed names.
    /// </summary>
    private static readonly string[] TopShelfArgs = new[]
    {
        "username", "password", "instance",
        "autostart", "disabled", "manual", "delayed",
        "localsystem", "localservice", "networkservice", "interactive", "sudo",
        "servicename", "description", "displayname",
    };

    public static void Main(string[] args)
    {
        // Only Exception instances are printed, with demystified stack traces; any other thrown
        // object is ignored here.
        AppDomain.CurrentDomain.UnhandledException += (_, eventArgs) =>
        {
            if (eventArgs.ExceptionObject is Exception exception)
            {
                AnsiConsole.WriteException(exception.Demystify());
            }
        };

        // Setup base paths
        var isDocker = new OsInfo().IsDocker;
        // Runs before any host is built, so a settings file is on disk on first launch.
        EnsureDefaultSettings(isDocker);

        AnsiConsole.MarkupLineInterpolated($"Running under Docker: {isDocker}");
        AnsiConsole.MarkupLineInterpolated($"Launched from {Environment.CurrentDirectory}");
        AnsiConsole.MarkupLineInterpolated($"Physical location {AppDomain.CurrentDomain.BaseDirectory}");
        AnsiConsole.MarkupLineInterpolated($"AppContext.BaseDir {AppContext.BaseDirectory}");

        // The in-process path passes an empty argument array, so command-line switches reach only
        // the Topshelf path.
        if (isDocker || OsInfo.IsNotWindows || !OperatingSystem.IsWindows())
        {
            try
            {
                var host = new WebHostServiceFactory(Array.Empty<string>());
                host.Run();
            }
            catch (Exception e)
            {
                // A failure is printed and Main returns, which ends the process.
                AnsiConsole.WriteException(e.Demystify());
            }
        }
        else
        {
            HostFactory.Run(p =>
            {
                p.Service<WebHostServiceFactory>(s =>
                {
                    // Topshelf builds the factory with the filtered values, and starts and stops
                    // it through StartAsync and Stop.
                    s.ConstructUsing(_ => new WebHostServiceFactory(FilterArgs(args)));
                    s.WhenStarted(x => x.StartAsync());
                    s.WhenStopped(x => x.Stop());
                });

                p.RunWithInstallCredentials();

                p.SetDescription(ServiceDescription);
                p.SetDisplayName(ServiceDisplayName);
                p.SetServiceName(ServiceName);

                p.OnException(e =>
                {
                    // Exceptions raised inside Topshelf go to SmartInspect, not to the console
                    // handler above.
                    SiAuto.Main.LogException(e);
                });
            });
        }
    }
    /// <summary>
    /// Parses "--key=value", "-key value", "/key value" and bare "key=value" forms into a
    /// case-insensitive map, removes Topshelf keys, and returns only the values. For example,
    /// ["--instance=a", "-port", "5000"] yields instance→a and port→5000, and the result is
    /// ["5000"].
    /// </summary>
    private static string[] FilterArgs(IEnumerable<string> args)
    {
        var switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        using (var enumerator = args.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                // Null entries are skipped without consuming a value.
                if (item is null) continue;

                var offset = 0;
                if (item.StartsWith("--"))
                {
                    offset = 2;
                }
                else if (item.StartsWith("-") || item.StartsWith("/"))
                {
                    offset = 1;
                }

                // An '=' wins over a space; a space splits the item only when it contains no '='.
                var separatorIndex = item.IndexOf('=');
                if (separatorIndex == -1)
                {
                    separatorIndex = item.IndexOf(' ');
                }

                string key;
                string value;

                if (separatorIndex < 0)
                {
                    key = item[offset..];
                    // With no separator, the next item is always taken as the value, even if it
                    // starts with a dash; a key at the end of the list is dropped.
                    if (!enumerator.MoveNext()) continue;
                    value = enumerator.Current;
                }
                else
                {
                    key = item.Substring(offset, separatorIndex - offset);
                    value = item[(separatorIndex + 1)..];
                }

                // A repeated key, in any casing, overwrites the earlier value but keeps the casing
                // seen first.
                switches[key] = value;
            }
        }

        return switches.Keys
            .Where(p => !TopShelfArgs.Contains(p))
            .Select(item => switches[item])
            .ToArray();
    }
    /// <summary>
    /// Written verbatim by EnsureDefaultSettings: a temporary signing key, Debug logging and rights
    /// claims turned off.
    /// </summary>
    public static string DefaultSettings = """
        {
          "signingCertificate": {
            "useTemporaryKey": true
          },
          "SmartInspect": {
            "Level": "Debug"
          },
          "claim": {
            "includeRights": false
          }
        }
        """;
    /// <summary>
    /// Docker and non-Windows use ./config; Windows uses the shared documents folder. An existing
    /// file is never overwritten. A missing folder is created first.
    /// </summary>
    public static void EnsureDefaultSettings(bool isDocker)
    {
        // The Docker and non-Windows path is relative to the current directory, not to the
        // executable's location.
        var settingsFile = isDocker || OsInfo.IsNotWindows
            ? Path.Join(
                Directory.GetCurrentDirectory(), "config", "identity.settings.json")
            : Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                "PrilaRio, Inc",
                "Flex",
                "identity.settings.json");
        if (File.Exists(settingsFile)) return;

        Directory.CreateDirectory(Path.GetDirectoryName(settingsFile)!);
        File.WriteAllText(settingsFile, DefaultSettings);
    }
}
