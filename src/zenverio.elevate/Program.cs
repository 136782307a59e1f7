/*
 * Builds a command-line app whose one "run" command starts another program, and returns that
 * command's result as the exit code.
 */
using Spectre.Console.Cli;

namespace zenverio.elevate
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            var app = new CommandApp();

            app.Configure(config =>
            {
                // The example passes all of the target's arguments as one quoted string through
                // --args.
                config.AddCommand<RunCommand>("run")
                    .WithDescription("Execute an application with elevated permissions")
                    .WithExample(new[] { "run", "dotnet", "--args cake" });
            });

            return app.Run(args);
        }
    }
}
