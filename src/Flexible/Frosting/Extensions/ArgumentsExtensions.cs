/*
 * Turns command-line arguments into an options object with CommandLineParser, ignoring unknown
 * arguments so one argument list can feed several option classes.
 */
using System.Collections.Generic;
using CommandLine;
using Flexible.Frosting.Commands;

namespace Flexible.Frosting.Extensions
{
    public static class ArgumentsExtensions
    {
        public static T ParseCommands<T>(this IEnumerable<string> args) where T:new()
        {
            var parsed = new Parser(p =>
            {
                p.IgnoreUnknownArguments = true;
            }).ParseArguments<T>(args) as Parsed<T>;
            // When parsing fails the result is new T(), so Option defaults are lost:
            // HidePrerelease comes back null, not true.
            if(parsed == null)
                return new T();
            return parsed.Value;
        }
        public static CakeCommands ParseCommandSettings(this IEnumerable<string> args)
        {
           return ParseCommands<CakeCommands>(args);
        }
        public static FlexibleCommands ParseFlexibleCommands(this IEnumerable<string> args)
        {
            return ParseCommands<FlexibleCommands>(args);
        }
    }
}
