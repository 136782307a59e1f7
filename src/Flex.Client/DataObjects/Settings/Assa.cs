/*
 * Holds nullable integer settings for one credential-format group; a null property means that no
 * value was set.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class Assa
    {
        public int? DefaultCredentialFormat { get; set; }
        public int? MagCardLength { get; set; }
        public int? MagFacCodeLength { get; set; }
        public int? MagIssueLength { get; set; }
        public int? UseSecondCredential { get; set; }
    }
}
