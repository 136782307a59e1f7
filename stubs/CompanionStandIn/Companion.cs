// Stand-in for the Companion desktop service (not available here): its state and badge rendering.
using System.Net;
using System.Text;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CompanionStandIn
{
    public class Companion
    {
        public const string PrinterName = "Companion stand-in (no printer)";

        public string Authority { get; set; }

        public JObject Config { get; set; } = new JObject { ["badging"] = new JObject { ["printer"] = PrinterName } };

        public object Status() => new
        {
            Version = typeof(Companion).Assembly.GetName().Version?.ToString(),
            Available = true,
            IsValid = Authority != null,
            Authority
        };

        /// <summary>The JSend form its callers read.</summary>
        public static IResult Success(object data) =>
            Results.Text(JsonConvert.SerializeObject(new { status = "success", data }), "application/json");

        /// <summary>One side of a badge (85.6 x 54 mm) as an SVG image, with the person and the card on it.</summary>
        public static string DrawSide(JObject request, int side, bool scaled)
        {
            string Field(string owner, string name) =>
                WebUtility.HtmlEncode((string)request.SelectToken(owner)?.Children<JProperty>()
                    .FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))?.Value ?? string.Empty);
            var scale = scaled ? 3 : 10;
            var lines = side == 1
                ? new[] { $"{Field("Cardholder", "FirstName")} {Field("Cardholder", "LastName")}", Field("Company", "Name"), Field("Cardholder", "Title") }
                : new[] { $"Card {Field("Credential", "CardNumber")}", WebUtility.HtmlEncode((string)request["TemplateName"] ?? string.Empty) };
            var svg = new StringBuilder($"<svg xmlns='http://www.w3.org/2000/svg' width='{86 * scale}' height='{54 * scale}' viewBox='0 0 86 54'>");
            svg.Append("<rect x='0.5' y='0.5' width='85' height='53' rx='3' fill='white' stroke='#007fa3'/>");
            for (var i = 0; i < lines.Length; i++)
                svg.Append($"<text x='6' y='{14 + i * 9}' font-family='sans-serif' font-size='{(i == 0 ? 6 : 4)}'>{lines[i]}</text>");
            svg.Append("</svg>");
            return "data:image/svg+xml;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(svg.ToString()));
        }
    }

    public class BadgingHub : Hub
    {
        private readonly Companion _companion;

        public BadgingHub(Companion companion) => _companion = companion;

        public override Task OnConnectedAsync() => Clients.Caller.SendAsync("OnStatus", _companion.Status());

        public object PreviewBadge(JObject request)
        {
            var scaled = (bool?)request["Scaled"] ?? (bool?)request["scaled"] ?? true;
            return new { Scaled = scaled, Side1 = Companion.DrawSide(request, 1, scaled), Side2 = Companion.DrawSide(request, 2, scaled) };
        }

        /// <summary>
        /// "Prints" the badge: reports each step's progress to the caller and, when asked, the
        /// credential's next issue code (after the maximum it starts again at the minimum).
        /// </summary>
        public async Task PrintBadge(JObject request)
        {
            string[] steps = { "Preparing the badge", "Printing the front", "Printing the back", "Encoding the card", "Done" };
            for (var i = 0; i < steps.Length; i++)
            {
                await Clients.Caller.SendAsync("OnProgress", new { Min = 0, Max = 100, Current = i * 100 / (steps.Length - 1), Description = steps[i] });
                await Task.Delay(200);
            }

            if ((bool?)request.SelectToken("IncrementIssueCode") == true)
            {
                var min = (int?)request.SelectToken("MinIssueCode") ?? 0;
                var max = (int?)request.SelectToken("MaxIssueCode") ?? 0;
                var next = ((int?)request.SelectToken("Credential.IssueCode") ?? min - 1) + 1;
                await Clients.Caller.SendAsync("OnIssueCode", next > max ? min : next);
            }
        }
    }
}
