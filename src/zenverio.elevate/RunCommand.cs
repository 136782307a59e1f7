namespace zenverio.elevate
{
    using System.Diagnostics;
    using Spectre.Console.Cli;

    public class RunCommand : Command<RunSettings>
    {
        public override int Execute(CommandContext context, RunSettings settings)
        {
            // The "runas" verb only takes effect with UseShellExecute set, which triggers the
            // elevation prompt.
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = settings.Application,
                    Arguments = settings.Arguments,
                    UseShellExecute = true,
                    // "runas" is a Windows shell verb; other systems have no UAC prompt and
                    // refuse the verb (ERROR_NO_ASSOCIATION), so there the app starts as is.
                    Verb = OperatingSystem.IsWindows() ? "runas" : string.Empty
                },
            };

            // Only a declined prompt maps to 1; any other Win32Exception propagates.
            try
            {
                process.Start();
                // Returns as soon as the process starts, without waiting for it to exit.
                return 0;
            }
            catch (System.ComponentModel.Win32Exception e) when (e.NativeErrorCode == 1223) // ERROR_CANCELLED
            {
                // User did not accept the UAC
                return 1;
            }
        }
    }
}
