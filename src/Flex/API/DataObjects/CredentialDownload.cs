/*
 * Groups a site, SSP number, audit text, an optional card number and a credential id for one
 * credential download.
 */
using System.ComponentModel.DataAnnotations;

namespace Flex.API.DataObjects
{
    public class CredentialDownload
    {
        public int Site { get; set; }
        public int SSP { get; set; }
        public string AuditText { get; set; }
        public ulong? CardNumber { get; set; }
        public int CredentialId { get; set; }
    }
}
