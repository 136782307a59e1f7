/*
 * Starts the reports web host in one of two ways. Under Docker or outside Windows it runs directly
 * in the console; on Windows it runs as a service through Topshelf. Main first writes a default
 * settings file if none exists, then takes one of these branches. In service mode the command-line
 * arguments pass through FilterArgs, which removes the options listed in TopShelfArgs before the
 * rest reach the web host. Unhandled exceptions are printed to the console with demystified stack
 * traces.
 */
namespace Flex
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;

    using Flex.Common.EnvironmentInfo;

    using Gurock.SmartInspect;

    using Topshelf;
    using Topshelf.Builders;
    using Topshelf.HostConfigurators;
    using Topshelf.ServiceConfigurators;

    public class Program
    {
        /// <summary>
        /// These names are matched exactly against the keys FilterArgs parses, and matching entries
        /// are removed from its result.
        /// </summary>
        private static readonly string[] TopShelfArgs = {
            "username",
            "password",
            "instance", "autostart", "disabled", "manual", "delayed",
            "localsystem", "localservice", "networkservice", "interactive", "sudo",
            "servicename", "description", "displayname" };

        private const string ServiceDescription = "Flex Reports Server";
        private const string ServiceDisplayName = "Flex Reports";
        private const string ServiceName = "PrilaRio.Flex.Reports";

        public static string DefaultSettings =
            "{\r\n    \"SmartInspect\": {\r\n        \"Level\": \"Debug\"\r\n    },\r\n" +
            "    \"Schema\": {\r\n        \"Procedures\": [],\r\n        \"Tables\": [],\r\n        \"Views\": []\r\n    }\r\n}";

        public static void Main(string[] args)
        {
            // Registered before anything else, so an exception thrown while preparing settings is
            // printed too.
            AppDomain.CurrentDomain.UnhandledException += (_, eventArgs) =>
            {
                if (eventArgs.ExceptionObject is Exception exception)
                {
                    Console.WriteLine(exception.Demystify());
                }
            };

            bool isDocker = new OsInfo().IsDocker;
            EnsureDefaultSettings(isDocker);

            Console.WriteLine($"Running under Docker: {isDocker}");

            Console.WriteLine("Launched from " + Environment.CurrentDirectory);
            Console.WriteLine("Physical location " + AppDomain.CurrentDomain.BaseDirectory);
            Console.WriteLine("AppContext.BaseDir " + AppContext.BaseDirectory);

            // Docker and non-Windows run the web host in the console; Windows runs it as a service.
            if (isDocker || OsInfo.IsNotWindows)
            {
                new WebHostServiceFactory(args).Run();
                return;
            }

            HostFactory.Run(p =>
            {
                p.Service<WebHostServiceFactory>(s =>
                {
                    // Only the service branch filters arguments; the console branch passes args
                    // unchanged.
                    s.ConstructUsing(_ => new WebHostServiceFactory(FilterArgs(args)));
                    s.WhenStarted(x => x.StartAsync());
                    s.WhenStopped(x => x.Stop());
                });

                // Chooses the account the service runs under, falling back to the local system
                // account.
                p.RunWithInstallCredentials();

                p.SetDescription(ServiceDescription);
                p.SetDisplayName(ServiceDisplayName);
                p.SetServiceName(ServiceName);

                // Exceptions raised by the service host are sent to the SmartInspect log.
                p.OnException(e => SiAuto.Main.LogException(e));
            });
        }

        private static string[] FilterArgs(IEnumerable<string> args)
        {
            Dictionary<string, string> filteredArgs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            using IEnumerator<string> enumerator = args.GetEnumerator();

            while (enumerator.MoveNext())
            {
                string arg = enumerator.Current;

                if (arg == null)
                {
                    continue;
                }

                int start = 0;

                if (arg.StartsWith("--"))
                {
                    start = 2;
                }
                else if (arg.StartsWith("-") || arg.StartsWith("/"))
                {
                    start = 1;
                }

                int separator = arg.IndexOf('=');

                // Falls back to a space, for an argument that arrived as one token such as "key
                // value".
                if (separator == -1)
                {
                    separator = arg.IndexOf(' ');
                }

                string key;
                string value;

                if (separator < 0)
                {
                    key = arg.Substring(start);

                    // A key in the last position, with no argument after it, is discarded.
                    if (!enumerator.MoveNext())
                    {
                        continue;
                    }

                    value = enumerator.Current;
                }
                else
                {
                    key = arg.Substring(start, separator - start);
                    value = arg.Substring(separator + 1);
                }

                filteredArgs[key] = value;
            }

            return filteredArgs.Keys.Where(p => !TopShelfArgs.Contains(p))
                .Select(item => filteredArgs[item]).ToArray();
        }

        /// <summary>
        /// The settings file is config/reports.settings.json under the working directory for Docker
        /// or non-Windows, and a file under the shared documents folder otherwise. This matches the
        /// branch Main takes.
        /// </summary>
        public static void EnsureDefaultSettings(bool isDocker)
        {
            string settingsFile = isDocker || OsInfo.IsNotWindows
                ? Path.Join(Directory.GetCurrentDirectory(), "config", "reports.settings.json")
                : Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    "PrilaRio, Inc", "Flex", "reports.settings.json");

            if (!File.Exists(settingsFile))
            {
                // The target directory is created first, since WriteAllText does not create it. An
                // existing file is never overwritten.
                Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
                File.WriteAllText(settingsFile, DefaultSettings);
            }
        }
    }
}
