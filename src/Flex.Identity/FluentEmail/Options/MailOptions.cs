namespace FluentEmail.Options
{
    /// <summary>
    /// The "mail" settings: the sender of the mails and the service that sends them.
    /// </summary>
    public class MailOptions
    {
        public string DefaultFromEmail { get; set; }
        public string DefaultFromName { get; set; } = "";
        public MailService Service { get; set; }
        public MailGunOptions MailGun { get; set; } = new MailGunOptions();
        public SmtpOptions Smtp { get; set; } = new SmtpOptions();
    }

    public enum MailService
    {
        BuiltIn,
        MailGun,
        Smtp
    }

    public class MailGunOptions
    {
        public string DomainName { get; set; }
        public string ApiKey { get; set; }
    }

    public class SmtpOptions
    {
        public string Host { get; set; }
        public int Port { get; set; } = 25;
    }
}
