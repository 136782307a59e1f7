/*
 * Updates a locally installed Flexible deployment from a package feed, running as a Cake Frosting
 * host. Main chooses between the remote feeds and the local package folder, forcing --local when
 * offline. It then parses the arguments into FlexibleCommands and registers them so BuildContext
 * receives them. The Default task picks the highest flexible.deployment version on the chosen feed
 * and compares it with the file version of the installed FlexibleAssistant.exe. If the package is
 * newer or the exe is absent, it installs through NuGet into a temporary folder and copies the
 * files into the shared Flexible directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SemanticVersioning;
using Cake.Core;
using Cake.Core.Diagnostics;
using Cake.Core.IO;
using Cake.Common;
using Cake.Common.IO;
using Cake.Common.Tools.NuGet;
using Cake.Common.Tools.NuGet.Install;
using Cake.Frosting;
using Spectre.Console;
using Microsoft.Extensions.DependencyInjection;
using Flexible.Frosting.Extensions;
using Flexible.Frosting.Commands;
using Flexible.Nuget;
using Flexible.Utility;
using Version = SemanticVersioning.Version;
using Path = System.IO.Path;

namespace Update
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            AnsiConsole.MarkupLine("[aqua]Flexible Update[/]");
            AnsiConsole.MarkupLine("Version [yellow]{0}[/]", typeof(Program).Assembly.GetName().Version);
            AnsiConsole.WriteLine();
            var commandargs = new List<string>(args);
            
            var env = new List<(string, string)>();
            // The --local check is case-insensitive and compares the whole argument.
            var local = commandargs.Any(p => p.ToLower() == "--local");
            if (NetworkUtils.HasInternetAccess() && !local)
            {
                AnsiConsole.MarkupLine("[[[bold green]?[/]]] Internet access is available.");
            }
            else
            {
                if (local)
                {
                    AnsiConsole.MarkupLine("Forced local packages");
                }
                else
                    AnsiConsole.MarkupLine("[[[bold red]X[/]]] Internet access is not available.");
                
                var localSource = NugetPackages.Local.Source;

                // This checks the same file as NugetPackages.Local.PackageSource, and Main returns
                // 1 when it is missing, so in this branch the index is never rebuilt from .nupkg
                // files.
                if (!File.Exists(Path.Combine(localSource, "sleet.packageindex.json")))
                {
                    AnsiConsole.MarkupLine("Packages [[{0}]]",localSource);
                    AnsiConsole.MarkupLine("[bold red]Missing packages.[/]");
                    return 1;
                }

                //make sure packages are locally available
                Environment.SetEnvironmentVariable("CAKE_NUGET_SOURCE", localSource);
                env.Add(("NuGet_Source", localSource));
                // Offline runs get --local appended so the parsed commands point the tasks at the
                // local folder too; Cake itself still runs with the original args.
                if(!local)
                    commandargs.Add("--local");
                AnsiConsole.MarkupLine("NUGET_SOURCE [blue]{0}[/]", localSource);
                
            }
            AnsiConsole.MarkupLine("Parameters [blue][[{0}]][/]", string.Join(", ", commandargs));
            var commands = commandargs.ParseFlexibleCommands(); 
            return new CakeHost()
                // 6.12.5: the NuGet.CommandLine version that the package source here serves (5.8.0 is not).
                .InstallTool(new Uri("nuget:?package=NuGet.CommandLine&version=6.12.5"))
                .ConfigureServices(p=>p.AddSingleton(commands))
                .UseContext<BuildContext>()
                .Run(args);
        }
    }

    public  class BuildContext : FrostingContext
    {
        public readonly DirectoryPath CommonAppDirectory;
        public readonly FlexibleCommands Commands;
        public BuildContext(ICakeContext context, FlexibleCommands commands) : base(context)
        {
            Commands = commands;
            CommonAppDirectory = context.Directory(NugetPackages.CommonAppDirectory);
        }
    }
    [TaskName("Default")]
    public class DefaultTask : FrostingTask<BuildContext>
    {

        /// <summary>
        /// Commands.S3 is passed as the cloudFront flag, so --s3 selects the CloudFront urls and
        /// the S3 urls are used without it; --local overrides both.
        /// </summary>
        public override void Run(BuildContext context)
        {
            //find relevant package.
            var target = NugetPackages.GetAvailableFlexPackages(context.Commands.S3, context.Commands.Local).Where(p =>
                    p.Id.ToLower() == "flexible.deployment")
                .OrderByDescending(p => p.Version).ToArray().FirstOrDefault();
            // No matching package on the feed ends the task without installing or failing.
            if(target == null)
                return;
            //look for assistant
            var assistantPath = context.CommonAppDirectory.Combine("Flexible").CombineWithFilePath("FlexibleAssistant.exe");
            if (context.FileExists(assistantPath))
            {
                // The installed version is read from the exe's file version resource and parsed as
                // a semantic version.
                var currentVersion = new Version(FileVersionInfo.GetVersionInfo(assistantPath.ToString()).FileVersion);
                context.Log.Information("Assistant current version [{0}]",currentVersion);
                
                // Only a strictly greater feed version installs; an equal one counts as up to
                // date.
                if (target.Version > currentVersion)
                {
                    context.Log.Information("Installing latest version [{0}]",target.Version);
                    Install(context, target);
                }
                else
                {
                    context.Log.Information("Package already up to date.");
                }
            }
            else
            {
                context.Log.Information("Flexible currently not installed. Installing latest version [{0}]",target.Version);
                Install(context, target);
            }
        }

        /// <summary>
        /// Installs the specified package.
        /// </summary>
        private void Install(BuildContext context, PackageIdentity package)
        {
            // A fresh random folder under the temp path keeps each install separate; it is created
            // inside the try so the catch can remove it.
            var workDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                // Same feed choice as in Run, so the package installs from the source it was
                // listed on.
                var url = NugetPackages.Url(context.Commands.S3, context.Commands.Local);
                //Note : create a temporary working directory
                // install to that.
                // copy to common application data directory.
                // delete working directory.
                context.CreateDirectory(workDir);
                // ExcludeVersion = false makes NuGet put the package in an Id.Version folder;
                // Prerelease = true lets a pre-release target version resolve.
                context.NuGetInstall(package.Id, new NuGetInstallSettings()
                {
                    Source = new [] {url.Source},
                    Version = package.Version + "",
                    ExcludeVersion = false,
                    OutputDirectory = workDir,
                    Prerelease = true,
                    Verbosity = NuGetVerbosity.Quiet
                });
                //Files are copied to the shared application directory.
                context.CopyFiles(workDir + "/**/*.*", context.CommonAppDirectory.Combine("Flexible"), true);
                // The temp folder is deleted recursively with Force only after a successful copy;
                // on failure the catch below cleans it.
                context.DeleteDirectory(workDir, new DeleteDirectorySettings()
                {
                    Recursive = true,
                    Force = true
                });
            }
            catch (Exception ex)
            {
                // Any failure is logged, the temp folder is removed and the error is rethrown so the
                // task fails.
                context.Log.Error(ex);
                try
                {
                    if (context.DirectoryExists(workDir))
                        context.DeleteDirectory(workDir, new DeleteDirectorySettings()
                        {
                            Recursive = true,
                            Force = true
                        });
                }
                catch (Exception cleanupEx)
                {
                    // A cleanup failure is only a warning, so the original exception, not the
                    // cleanup one, is rethrown with its stack trace.
                    context.Log.Warning(cleanupEx);
                }
                throw;
            }
            
        }
    }
}
