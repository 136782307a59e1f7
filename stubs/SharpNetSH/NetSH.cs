// Stand-in for SharpNetSH (a netsh.exe wrapper): runs "netsh http ..." and reads its "name : value"
// output into dictionaries, one per listed entry.
using System.Collections.Generic;
using System.Diagnostics;
using SharpNetSH.NetSH.CMD;

namespace SharpNetSH
{
    /// <summary>
    /// Runs netsh with the given arguments and returns what it printed.
    /// </summary>
    public static class NetShRunner
    {
        public static StandardResponse Run(string arguments)
        {
            var start = new ProcessStartInfo("netsh", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            using var process = Process.Start(start);
            var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();

            return new StandardResponse { ExitCode = process.ExitCode, Response = output, ResponseObject = Parse(output) };
        }

        /// <summary>
        /// Each block of "name : value" lines (blocks are split by blank lines) becomes one
        /// dictionary; other lines (headings, rules, messages) are skipped.
        /// </summary>
        public static List<object> Parse(string output)
        {
            var entries = new List<object>();
            Dictionary<string, string> current = null;

            foreach (var raw in output.Split('\n'))
            {
                var line = raw.TrimEnd('\r');
                var colon = line.IndexOf(" : ", StringComparison.Ordinal);
                if (colon < 0)
                {
                    if (string.IsNullOrWhiteSpace(line))
                        current = null;
                    continue;
                }

                if (current == null)
                    entries.Add(current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
                current[line[..colon].Trim()] = line[(colon + 3)..].Trim();
            }

            return entries;
        }
    }
}

namespace SharpNetSH.NetSH.CMD
{
    public class StandardResponse
    {
        public int ExitCode { get; set; }
        public string Response { get; set; }
        public object ResponseObject { get; set; }
    }
}

namespace SharpNetSH.NetSH.CMD.Http
{
    public static class Show
    {
        public static StandardResponse SSLCert(string ipPort) =>
            NetShRunner.Run(ipPort == null ? "http show sslcert" : $"http show sslcert ipport={ipPort}");

        public static StandardResponse UrlAcl(string url) =>
            NetShRunner.Run(url == null ? "http show urlacl" : $"http show urlacl url={url}");
    }

    public static class Add
    {
        public static StandardResponse SSLCert(string ipPort, string certificateHash, string certificateStoreName, Guid appId) =>
            NetShRunner.Run($"http add sslcert ipport={ipPort} certhash={certificateHash} appid={{{appId}}}" +
                            (certificateStoreName == null ? string.Empty : $" certstorename={certificateStoreName}"));

        public static StandardResponse UrlAcl(string url, string user, string sddl) =>
            NetShRunner.Run($"http add urlacl url={url}" +
                            (user == null ? string.Empty : $" user=\"{user}\"") +
                            (sddl == null ? string.Empty : $" sddl=\"{sddl}\""));
    }

    public static class Delete
    {
        public static StandardResponse SSLCert(string ipPort) => NetShRunner.Run($"http delete sslcert ipport={ipPort}");
    }
}
