/*
 * Converts a dashboard identifier to and from text. A bare GUID string becomes a report
 * identifier, and any other text is read as JSON. The reverse conversion writes the object as JSON
 * with single quotes.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection.Emit;
using System.Text;

namespace Flex.Reports.Storage
{
    public class DashboardId
    {
        public Guid Id { get; set; } = Guid.Empty;
        public Guid UniqueKey { get; set; } = Guid.Empty;
        public bool IsOwner { get; set; }
        public DashboardType Type { get; set; }
        public bool CanEdit { get; set; }
        public bool IsReport { get; private init; }

        public static implicit operator DashboardId(string id)
        {
            if (Guid.TryParse(id, out Guid guid))
            {
                // An empty GUID gives null rather than an identifier object.
                return guid == Guid.Empty ? null : new DashboardId { Id = guid, IsReport = true };
            }

            // Text that is not a GUID must be JSON. Json.NET also reads single-quoted strings, so
            // it accepts the output of the string conversion below.
            return JsonConvert.DeserializeObject<DashboardId>(id);
        }

        public static implicit operator string(DashboardId info)
        {
            StringBuilder sb = new();

            using (StringWriter sw = new(sb))
            using (JsonTextWriter writer = new(sw) { QuoteChar = '\'' })
            {
                JsonSerializer ser = new();

                // The writer sends all output into sb, which is read once Serialize returns.
                ser.Serialize(writer, info);

                return sb.ToString();
            }
        }
    }
}
