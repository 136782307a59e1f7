/*
 * Holds the parsed "run" input: an optional positional application name and one arguments string,
 * handed to the started process as is.
 */
using Spectre.Console.Cli;

namespace zenverio.elevate
{
    public class RunSettings : CommandSettings
    {
        [CommandArgument(0, "[APPLICATION]")]
        public string Application { get; set; }

        [CommandOption("-a | --args <ARGUMENTS>")]
        public string Arguments { get; set; }
    }
}
