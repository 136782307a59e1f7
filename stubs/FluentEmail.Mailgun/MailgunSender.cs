// Stand-in for FluentEmail.Mailgun (not served): sends through the Mailgun HTTP API.
using System.Net.Http.Headers;
using System.Text;
using FluentEmail.Core;
using FluentEmail.Core.Interfaces;
using FluentEmail.Core.Models;

namespace FluentEmail.Mailgun
{
    public enum MailGunRegion
    {
        USA,
        EU
    }

    public class MailgunSender : ISender
    {
        private readonly HttpClient _httpClient;

        public MailgunSender(string domainName, string apiKey, MailGunRegion mailGunRegion = MailGunRegion.USA)
        {
            var host = mailGunRegion == MailGunRegion.EU ? "https://api.eu.mailgun.net/v3/" : "https://api.mailgun.net/v3/";
            _httpClient = new HttpClient { BaseAddress = new Uri(host + domainName + "/") };
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("api:" + apiKey)));
        }

        /// <summary>
        /// Unlike FluentEmail.Mailgun, this stub sends neither the email's tags nor its custom
        /// headers; the library adds tags as o:tag fields and headers as h: fields.
        /// </summary>
        public SendResponse Send(IFluentEmail email, CancellationToken? token = null) => SendAsync(email, token).GetAwaiter().GetResult();

        public async Task<SendResponse> SendAsync(IFluentEmail email, CancellationToken? token = null)
        {
            static string Format(Address address) => string.IsNullOrEmpty(address.Name) ? address.EmailAddress : $"{address.Name} <{address.EmailAddress}>";

            var data = email.Data;
            var content = new MultipartFormDataContent
            {
                { new StringContent(Format(data.FromAddress)), "from" },
                { new StringContent(data.Subject ?? string.Empty), "subject" },
                { new StringContent(data.Body ?? string.Empty), data.IsHtml ? "html" : "text" }
            };
            foreach (var address in data.ToAddresses) content.Add(new StringContent(Format(address)), "to");
            foreach (var address in data.CcAddresses) content.Add(new StringContent(Format(address)), "cc");
            foreach (var address in data.BccAddresses) content.Add(new StringContent(Format(address)), "bcc");
            foreach (var address in data.ReplyToAddresses) content.Add(new StringContent(Format(address)), "h:Reply-To");
            if (data.IsHtml && !string.IsNullOrEmpty(data.PlaintextAlternativeBody)) content.Add(new StringContent(data.PlaintextAlternativeBody), "text");
            foreach (var attachment in data.Attachments)
            {
                var file = new StreamContent(attachment.Data);
                if (!string.IsNullOrEmpty(attachment.ContentType)) file.Headers.ContentType = new MediaTypeHeaderValue(attachment.ContentType);
                content.Add(file, attachment.IsInline ? "inline" : "attachment", attachment.Filename);
            }

            var response = await _httpClient.PostAsync("messages", content, token ?? CancellationToken.None);
            // The result has no message id, unlike FluentEmail.Mailgun, which fills
            // SendResponse.MessageId from Mailgun's reply. Here the reply body is read only on
            // failure, into the error message.
            var result = new SendResponse();
            if (!response.IsSuccessStatusCode)
            {
                result.ErrorMessages.Add($"{(int)response.StatusCode}: {await response.Content.ReadAsStringAsync()}");
            }
            return result;
        }
    }
}
