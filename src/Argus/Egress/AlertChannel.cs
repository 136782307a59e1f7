/*
 * Delivers a finding summary either as a JSON POST to an https webhook or as a plain-text SMTP
 * message over SSL with the process's default credentials; each method announces its destination
 * before connecting and disposes its own client.
 */
using System.Net.Mail;
using System.Text;
using Argus.Core.Logging;

namespace Argus.Egress;

/// <summary>Outbound finding summaries: HTTPS JSON webhook and SMTP mail.</summary>
public sealed class AlertChannel(TextWriter announce, SafeLog log) : EgressChannel(announce, log)
{
    public override string Command => "alert";

    public async Task SendWebhookAsync(Uri webhook, string jsonPayload, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(webhook);
        RequireHttps(webhook);
        // The https check runs before announcing, so a rejected address is never announced;
        // non-success statuses throw from EnsureSuccessStatusCode.
        Announce(webhook, "finding summary JSON, " + jsonPayload.Length + " bytes");
        using var client = NewClient(TimeSpan.FromSeconds(30));
        using var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
        using var response = await client.PostAsync(webhook, content, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public void SendMail(string smtpHost, int port, string from, string to, string subject, string body)
    {
        // The port is formatted invariantly so the announced smtp URI reads the same under any
        // culture.
        Announce(new Uri("smtp://" + smtpHost + ":" + port.ToString(System.Globalization.CultureInfo.InvariantCulture)), "finding summary e-mail to " + to);
        using var client = new SmtpClient(smtpHost, port) { UseDefaultCredentials = true, EnableSsl = true, DeliveryMethod = SmtpDeliveryMethod.Network };
        using var message = new MailMessage(from, to, subject, body) { IsBodyHtml = false };
        client.Send(message);
    }
}
