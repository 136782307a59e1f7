/*
 * Plain data holder for one credential record: its identity, card number and facility code, holder
 * name and department, an optional validity window, and creation and update times. Nullable
 * members let a field be absent.
 */
using System;

namespace Flex.Hardware.Schindler.DataObjects
{
    public class Credential
    {
        public int      KeyCardId { get; set; }
        public int      UserId { get; set; }
        public int      Status { get; set; }
        public long?    KeyNumber  { get; set; }
        public int?     FacilityCode { get; set; }
        public bool?    Active { get; set; }
        public string   LastName { get; set; }
        public string   FirstName { get; set; }
        public int?     CredentialFormat { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? StopDate  { get; set; }
        public string   Department { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateDate { get; set; }
    }
}
