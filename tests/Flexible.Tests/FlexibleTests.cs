/*
 * Tests for the Flexible assistant: the update task, command-line parsing, the local feed index,
 * and FlexModule's install and uninstall tasks. xUnit builds a new instance per test, so each test
 * gets a fresh temp root with an empty feed under it. The constructor points the static settings
 * of both NugetPackages copies at that feed, the one in Flexible.Nuget and the one reached through
 * the UpdateApp alias. Because those settings are static, the assembly disables test
 * parallelization. Dispose deletes the whole root.
 */
extern alias UpdateApp;
using System.IO.Compression;
using Cake.Core;
using Cake.Core.Diagnostics;
using Flexible.Frosting;
using Flexible.Frosting.Commands;
using Flexible.Frosting.CustomImplementation;
using Flexible.Frosting.Extensions;
using Flexible.Nuget;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using UpdatePackages = UpdateApp::Flexible.Nuget.NugetPackages;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flexible.Tests
{
    public class FlexibleTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("flexible-").FullName;
        private string Feed => Path.Combine(_root, ".nuget", "packages");

        public FlexibleTests()
        {
            Directory.CreateDirectory(Feed);
            var local = new NugetPackages.Urls { Source = Feed, PackageSource = Path.Combine(Feed, "sleet.packageindex.json") };
            // The update app keeps its own NugetPackages type, so both copies need the same
            // directory and feed.
            NugetPackages.CommonAppDirectory = UpdatePackages.CommonAppDirectory = _root;
            NugetPackages.Local = local;
            UpdatePackages.Local = new UpdatePackages.Urls { Source = local.Source, PackageSource = local.PackageSource };
        }

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// The log must report the assistant's current version as 9.9.9. Versions 1.0.0 and 9.9.8
        /// are both older, so nothing installs and no error occurs. Among 9.9.8, 10.0.0 and 9.10.0,
        /// version 10.0.0 is picked because components compare numerically, not as text.
        /// </summary>
        [Theory]
        [InlineData(new[] { "1.0.0", "9.9.8" }, "Package already up to date.", false)]
        [InlineData(new[] { "9.9.8", "10.0.0", "9.10.0" }, "Installing latest version [10.0.0]", true)]
        public void Update_InstallsOnlyANewerDeployment(string[] versions, string expected, bool fails)
        {
            // Builds an index such as {"packages":{"Flexible.Deployment":["1.0.0","9.9.8"]}}.
            File.WriteAllText(Path.Combine(Feed, "sleet.packageindex.json"),
                $"{{\"packages\":{{\"Flexible.Deployment\":[\"{string.Join("\",\"", versions)}\"]}}}}");
            Directory.CreateDirectory(Path.Combine(_root, "Flexible"));
            // This gives the update task an assistant executable under the common app directory's
            // Flexible folder.
            File.Copy(typeof(FlexibleTests).Assembly.Location, Path.Combine(_root, "Flexible", "FlexibleAssistant.exe"));
            var log = new ListLog();
            // Registering ListLog as the ICakeLog captures the task's messages for the asserts.
            var cake = CakeHost.Create(new CakeCommands(), new FlexibleCommands())
                               .ConfigureServices(s => s.AddSingleton<ICakeLog>(log))
                               .Services.BuildServiceProvider().GetRequiredService<ICakeContext>();

            // The feed holds only the index, so the install of a newer version fails, and the task with it.
            var error = Record.Exception(() => new UpdateApp::Update.DefaultTask().Run(new UpdateApp::Update.BuildContext(cake, new UpdateApp::Flexible.Frosting.Commands.FlexibleCommands { Local = true })));

            Assert.Equal(fails, error != null);

            Assert.Contains("Assistant current version [9.9.9]", log.Lines);
            Assert.Contains(expected, log.Lines);
        }

        [Theory]
        [InlineData("--local -t Default", true, false, true, "Default")]
        [InlineData("--s3 --install", false, true, true, null)]
        [InlineData("--target Flex%API --unknown", false, false, true, "Flex API")]
        [InlineData("--local --HidePrerelease false", true, false, false, null)]
        public void CommandsParse(string line, bool local, bool s3, bool hidePrerelease, string target)
        {
            // The line is split on spaces, so '%' stands for a space inside one argument:
            // "Flex%API" becomes the target "Flex API".
            var args = line.Split(' ').Select(p => p.Replace('%', ' ')).ToArray();

            var commands = args.ParseFlexibleCommands();

            Assert.Equal((local, s3, hidePrerelease), (commands.Local, commands.S3, commands.HidePrerelease));
            // Target comes from either -t or --target; when neither is given it stays null.
            Assert.Equal(target, args.ParseCommandSettings().Target);
        }

        [Fact]
        public void LocalFeed_IndexIsBuiltFromPackageFilesAndOrderedBySemVer()
        {
            // The package files are empty; only their names carry the id and version.
            foreach (var name in new[] { "Flex.Api.1.9.0", "Flex.Api.1.10.0", "Flex.Api.1.10.0-beta", "Flex.Identity.2.0.0" })
                File.WriteAllText(Path.Combine(Feed, name + ".nupkg"), "");

            var versions = NugetPackages.GetAvailableFlexPackages(local: true).Where(p => p.Id == "Flex.Api")
                                        .OrderByDescending(p => p.Version).Select(p => p.Version.ToString());

            // Versions are ordered by SemVer, with 10 above 9 and the prerelease 1.10.0-beta below
            // 1.10.0. Flex.Identity is filtered out by id.
            Assert.Equal(new[] { "1.10.0", "1.10.0-beta", "1.9.0" }, versions);
            Assert.True(File.Exists(NugetPackages.Local.PackageSource));
        }

        [Fact]
        public async Task FlexModule_InstallTaskUnpacksThePackageAndUninstallRemovesIt()
        {
            // Each package is a zip holding only a minimal nuspec, enough for the feed to list its
            // id and version.
            foreach (var version in new[] { "1.0.0", "1.2.0" })
                using (var zip = ZipFile.Open(Path.Combine(Feed, $"Flex.Api.{version}.nupkg"), ZipArchiveMode.Create))
                using (var nuspec = new StreamWriter(zip.CreateEntry("Flex.Api.nuspec").Open()))
                    nuspec.Write($"<?xml version=\"1.0\"?><package><metadata><id>Flex.Api</id><version>{version}</version><authors>t</authors><description>t</description></metadata></package>");
            var host = CakeHost.Create(new CakeCommands(), new FlexibleCommands { Local = true }).UseContext<BuildContext>().UseModule<FlexModule>().UseCakeSetting("NuGet_Source", Feed);
            var tasks = host.Services.BuildServiceProvider().GetRequiredService<TaskContainer>().Select(p => p.GetTaskName());
            // The module yields one Install task per package version, newest first, followed by
            // Uninstall, Start and Stop.
            Assert.Equal(new[] { "Install Flex.Api.1.2.0", "Install Flex.Api.1.0.0", "Uninstall Flex.Api", "Start Flex.Api", "Stop Flex.Api" }, tasks);

            // An exit code of 0 means the task succeeded; the package is unpacked into a folder
            // named for its id and version under the root.
            Assert.Equal(0, await host.RunAsync("Install Flex.Api.1.0.0"));
            Assert.True(File.Exists(Path.Combine(_root, "Flex.Api.1.0.0", "Flex.Api.nuspec")));

            Assert.Equal(0, await host.RunAsync("Uninstall Flex.Api"));
            Assert.False(Directory.Exists(Path.Combine(_root, "Flex.Api.1.0.0")));
        }

        /// <summary>
        /// Keeps every log line whatever its verbosity. It formats only when arguments are given,
        /// so braces in a plain message are not treated as placeholders.
        /// </summary>
        private sealed class ListLog : ICakeLog
        {
            public List<string> Lines { get; } = new();
            public Verbosity Verbosity { get; set; } = Verbosity.Diagnostic;
            public void Write(Verbosity verbosity, LogLevel level, string format, params object[] args) =>
                Lines.Add(args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
