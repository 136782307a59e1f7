/*
 * Plain settings holders edited by the identity page. Enabled tracks whether the matching JSON
 * section exists, and each string maps to the section key of the same name.
 */
using DevExpress.Mvvm.DataAnnotations;

namespace FlexibleAssistant.ViewModels
{
    public class WsFederationOptions
    {
        public bool   Enabled         { get; set; }
        public string MetadataAddress { get; set; }
        public string Wtrealm         { get; set; }
        public string DisplayName     { get; set; }
    }

    public class OAuthOptions
    {
        public bool   Enabled      { get; set; }
        public string ClientId     { get; set; }
        public string ClientSecret { get; set; }
        public string DisplayName  { get; set; }
    }
}
