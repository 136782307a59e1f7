/*
 * Records one credential as known to one device, and defines its identity by DeviceRef and
 * KeycardId alone.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class EngageDoorCredential
    {
        public virtual string? DeviceRef { get; set; }
        public virtual int KeycardId { get; set; }
        public virtual DateTime? LastDownload { get; set; }
        public virtual ulong? KeyNumber { get; set; }
        public virtual int? FacilityCode { get; set; }
        public virtual int? CredentialFormat { get; set; }
        public virtual string? Status { get; set; }

        /// <summary>
        /// Two instances with equal DeviceRef strings (two nulls count as equal) and equal
        /// KeycardId are equal even when LastDownload, KeyNumber or Status differ, so a hash set
        /// keeps only the first one added.
        /// </summary>
        public override bool Equals(object obj)
        {
           EngageDoorCredential t = obj as EngageDoorCredential;
           if (t == null)
              return false;
           if (DeviceRef != t.DeviceRef)
              return false;
           if (KeycardId != t.KeycardId)
              return false;
 
           return true;
        }
 
        /// <summary>
        /// This must agree with Equals, so it mixes only the two key fields. A null DeviceRef
        /// hashes as zero.
        /// </summary>
        public override int GetHashCode()
        {
           // Example: a null DeviceRef with KeycardId 5 gives (91 + 0) * 7 + 5 = 642.
           return (13 * 7 + (DeviceRef?.GetHashCode() ?? 0)) * 7 + KeycardId.GetHashCode();  
        }

    }
}
