using CommandLine;

namespace Flexible.Frosting.Commands {
    public class FlexibleCommands {

        [Option("ShowAllTasks", Required = false, HelpText = "Show all available tasks.")]
        public bool ShowAllTasks { get; set; }

        /// <summary>
        /// Default is true, so pre-release versions are hidden unless this is turned off with
        /// "--HidePrerelease false"; a nullable bool takes a value where a bool is only a switch.
        /// </summary>
        [Option("HidePrerelease", Required = false, Default = true, HelpText = "Hide all of the pre-release versions")]
        public bool? HidePrerelease { get; set; }
        
        /// <summary>
        /// Picks the S3 feed; without --s3 or --local, Url resolves to S3 anyway.
        /// </summary>
        [Option("s3", Required = false, HelpText = "Pull packages from S3 bucket")]
        public bool S3 { get; set; }

        [Option("local", Required = false, HelpText = "Pull packages from local nuget repo")]
        public bool Local { get; set; }


        [Option("install", Required = false, HelpText = "Install or update all packages")]
        public bool Install { get; set; }
        
        /// <summary>
        /// An alias of --install, and --remove below is an alias of --uninstall.
        /// </summary>
        [Option("up", Required = false, HelpText = "Install or update all packages")]
        public bool Up { get; set; }

        [Option("uninstall", Required = false, HelpText = "Uninstall all packages")]
        public bool Uninstall { get; set; }
        [Option("remove", Required = false, HelpText = "Uninstall all packages")]
        public bool Remove { get; set; }

        [Option("start", Required = false, HelpText = "Start all services")]
        public bool Start { get; set; }

        [Option("Stop", Required = false, HelpText = "Stop all services")]
        public bool Stop { get; set; }
    }
}
