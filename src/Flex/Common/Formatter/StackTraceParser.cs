using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

#nullable disable

namespace Flex.Common.Formatter
{
    /// <summary>
    /// This is a private type to StackTraceParser, whose purpose is to parse out stacktraces.
    /// </summary>
    internal static class StackTraceParser
    {
        static readonly Regex _regex = new Regex(@"
            ^
            \s*
            \w+ \s+ 
            (?<frame>
                (?<type> .+ ) \.
                (?<method> .+? ) \s*
                (?<params>  \( ( \s* \)
                               |        (?<pt> .+?) \s+ (?<pn> .+?) 
                                 (, \s* (?<pt> .+?) \s+ (?<pn> .+?) )* \) ) )
                ( \s+
                    ( # Microsoft .NET stack traces
                    \w+ \s+ 
                    (?<file> [a-z] \: .+? ) 
                    \: \w+ \s+ 
                    (?<line> [0-9]+ ) \p{P}?  
                    | # Mono stack traces
                    \[0x[0-9a-f]+\] \s+ \w+ \s+ 
                    <(?<file> [^>]+ )>
                    :(?<line> [0-9]+ )
                    )
                )?
            )
            \s* 
            $",
          RegexOptions.Compiled
          | RegexOptions.ExplicitCapture
          | RegexOptions.Multiline
          | RegexOptions.IgnoreCase
          | RegexOptions.IgnorePatternWhitespace
          | RegexOptions.CultureInvariant
          );

        /// <summary>
        /// Parses the specified stack trace and calls the provided callback for
        /// each parsed frame.
        /// </summary>
        /// <param name="text">The textual stack trace to parse.</param>
        /// <param name="tokenSelector">The callback used to create a token representing the current
        /// location and value within the stacktrace.</param>
        /// <param name="methodSelector">The callback used to create a type representing the name and
        /// token of a type and the method within that type.</param>
        /// <param name="parameterSelector">The callback used to create a type from a parameter type
        /// token and a parameter name token.</param>
        /// <param name="parametersSelector">The callback used to create a collection of 
        /// <typeparamref name="TParameter"/> parameters.</param>
        /// <param name="sourceLocationSelector">The callback to produce source location information
        /// from a stack frame.</param>
        /// <param name="selector">The callback used to create a frame from a method and parameters
        /// as well as optional source file information.</param>
        public static IEnumerable<TFrame> Parse
        <
            TToken,
            TMethod,
            TParameters,
            TParameter,
            TSourceLocation,
            TFrame
        >
        (
            string text,
            Func<int, int, string, TToken> tokenSelector,
            Func<TToken, TToken, TMethod> methodSelector,
            Func<TToken, TToken, TParameter> parameterSelector,
            Func<TToken, IEnumerable<TParameter>, TParameters> parametersSelector,
            Func<TToken, TToken, TSourceLocation> sourceLocationSelector,
            Func<TToken, TMethod, TParameters, TSourceLocation, TFrame> selector
        )
        {
            return
                from m in _regex.Matches(text).Cast<Match>()
                select m.Groups into groups
                let pt = groups["pt"].Captures
                let pn = groups["pn"].Captures

                select selector(
                    Token(groups["frame"], tokenSelector),
                    methodSelector(Token(groups["type"], tokenSelector), Token(groups["method"], tokenSelector)),
                    parametersSelector(Token(groups["params"], tokenSelector), Enumerable.Range(0, pt.Count).Select(i => parameterSelector(Token(pt[i], tokenSelector), Token(pn[i], tokenSelector)))),
                    sourceLocationSelector(Token(groups["file"], tokenSelector), Token(groups["line"], tokenSelector))
                );
        }

        static T Token<T>(Capture capture, Func<int, int, string, T> tokenSelector) =>
            tokenSelector(capture.Index, capture.Length, capture.Value);
    }
}
