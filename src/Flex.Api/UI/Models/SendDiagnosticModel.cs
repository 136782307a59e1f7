/*
 * Binds a diagnostic submission (config and merge file names, tables, expressions, a user message
 * and uploaded files) and turns its text parts into one command-line argument string.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;

namespace Flex.UI.Models
{
    public class SendDiagnosticModel
    {
        public string ConfigFile { get; set; }

        public string MergeFile { get; set; }

        public IEnumerable<string> Tables { get; set; } = new List<string>();

        public IEnumerable<string> Expressions { get; set; } = new List<string>();

        [Display(Name = "Message")]
        public string UserMessage { get; set; }

        public IEnumerable<IFormFile> AdditionalFiles { get; set; } = new List<IFormFile>();

        /// <summary>
        /// Flags come out in the fixed order -c, -m, -d, -t, -e, and null or empty values are
        /// skipped; with only a message "hi" the result is -d "hi", and with nothing set it is an
        /// empty string.
        /// </summary>
        public string Parameters()
        {
            var list = new List<string>();

            if (!string.IsNullOrEmpty(ConfigFile))
            {
                list.Add($"-c {Quote(ConfigFile)}");
            }

            if (!string.IsNullOrEmpty(MergeFile))
            {
                list.Add($"-m {Quote(MergeFile)}");
            }

            if (!string.IsNullOrEmpty(UserMessage))
            {
                list.Add($"-d {Quote(UserMessage)}");
            }

            if (Tables != null && Tables.Any())
            {
                list.Add($"-t {string.Join(" ", Tables.Select(p => Quote(p)))}");
            }

            if (Expressions != null && Expressions.Any())
            {
                list.Add($"-e {string.Join(" ", Expressions.Select(p => Quote(p)))}");
            }

            return string.Join(" ", list);
        }

        private static string Quote(string value)
        {
            // Backslashes before a quote are doubled and the quote escaped, then trailing
            // backslashes are doubled so they can't escape the closing quote: a\"b gives "a\\\"b",
            // C:\dir\ gives "C:\dir\\", and null gives "".
            var escaped = Regex.Replace(value ?? string.Empty, "(\\\\*)\"", "$1$1\\\"");
            escaped = Regex.Replace(escaped, "(\\\\+)$", "$1$1");

            return $"\"{escaped}\"";
        }
    }
}
