namespace FlexibleAssistant.ViewModels
{
    /// <summary>
    /// How the HTTPS certificate is obtained: settings.json Certificate.Methodology.
    /// </summary>
    public enum CertificateMethodology
    {
        None,
        LetsEncrypt
    }
}
