/*
 * Holds the Cake-related command-line options bound by the CommandLine parser from each property's
 * attribute. IsCakeTask tells from the parsed values whether Cake work was requested.
 */
using CommandLine;
using Cake.Cli;
using Cake.Core.Diagnostics;
using Cake.Core.IO;

namespace Flexible.Frosting.Commands {
    /// <summary>
    /// An option missing from the arguments leaves its property at the type default: null for
    /// Target and WorkingDirectory, false for the switches. Verbosity is the exception and falls
    /// back to Normal.
    /// </summary>
    public class CakeCommands {
        [Option('t', "target", Required = false, HelpText = "Target task to invoke.")]
        public string Target { get; set; }

        [Option('w', "working", Required = false, HelpText = "Sets the working directory.")]
        [System.ComponentModel.TypeConverter(typeof(Cake.Cli.DirectoryPathConverter))]
        public DirectoryPath WorkingDirectory { get; set; }

        /// <summary>
        /// Parsing goes through VerbosityConverter, and the default is Normal when the option is
        /// absent.
        /// </summary>
        [Option('v', "verbosity", Required = false, Default = Verbosity.Normal, HelpText = "Specifies the amount of information to be displayed.\n(Quiet, Minimal, Normal, Verbose, Diagnostic).")]
        [System.ComponentModel.TypeConverter(typeof(VerbosityConverter))]
        public Verbosity Verbosity { get; set; }

        /// <summary>
        /// This option, and the ones after it, are bool switches: true when the flag appears and
        /// false otherwise. Only Exclusive also has a one-letter form.
        /// </summary>
        [Option("description", Required = false, HelpText = "Shows description for each task.")]
        public bool Description { get; set; }

        [Option("tree", Required = false, HelpText = "Shows the task dependency tree.")]
        public bool Tree { get; set; }

        [Option("dryrun", Required = false, HelpText = "Performs a dry run")]
        public bool DryRun { get; set; }

        [Option('e', "exclusive", Required = false, HelpText = "Executes the target task without any dependencies.")]
        public bool Exclusive { get; set; }

        /// <summary>
        /// Like Info, this makes IsCakeTask true even when no target is named.
        /// </summary>
        [Option("ver", Required = false, HelpText = "Displays version information.")]
        public bool Version { get; set; }

        [Option("info", Required = false, HelpText = "Displays additional information about Flexible")]
        public bool Info { get; set; }

        /// <summary>
        /// True when a target is named or info or version output is requested.
        /// </summary>
        public bool IsCakeTask()
        {
            // An empty target counts as none; for example, Target "" with Info false and Version
            // false returns false.
            return !string.IsNullOrEmpty(Target) || Info || Version;
        }
    }
}
