using System.Diagnostics;
using Xunit;

namespace Elevate.Tests
{
    public class ElevateTests
    {
        // The program's own Main (private), reached through the assembly's entry point.
        private static int Elevate(params string[] args) =>
            (int)typeof(zenverio.elevate.RunCommand).Assembly.EntryPoint!.Invoke(null, new object[] { args })!;

        [Fact]
        public void Run_StartsTheApplicationWithTheArgumentString()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var script = Path.Combine(dir, "app.sh");
            var output = Path.Combine(dir, "out.txt");
            File.WriteAllText(script, $"#!/bin/sh\necho \"$@\" > '{output}'\n");
            File.SetUnixFileMode(script, File.GetUnixFileMode(script) | UnixFileMode.UserExecute);

            Assert.Equal(0, Elevate("run", script, "--args", "hello \"two words\""));

            // elevate returns as soon as the process starts, without waiting for it.
            var watch = Stopwatch.StartNew();
            while (!(File.Exists(output) && File.ReadAllText(output).Length > 0) && watch.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(50);
            Assert.Equal("hello two words\n", File.ReadAllText(output));
        }

        // Failures other than a declined prompt are not mapped to 1; the command line reports them.
        [Theory]
        [InlineData("run", "/nonexistent/application")]
        [InlineData("run")]
        public void Run_FailureToStart_IsNotReportedAsStarted(params string[] args)
        {
            // Without an executable, .NET hands the path to a desktop opener (xdg-open) found on
            // PATH, which would start; an empty PATH leaves none.
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Directory.CreateTempSubdirectory().FullName);
            int code;
            try { code = Elevate(args); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }

            Assert.NotEqual(0, code);
            Assert.NotEqual(1, code);
        }
    }
}
