/*
 * Holds one credential's fields as plain settable properties, with no logic of its own. Only
 * KeyCardID and CredentialFormat are non-nullable, so every other field can be left null. Every
 * property is virtual, so a subclass or runtime proxy can override it.
 */
using System;

namespace Flex.API.DataObjects
{
    /// <summary>
    /// A card, PIN or other token of a cardholder: the API's view of a Keycard row (see CredentialMap).
    /// </summary>
    public class Credential
    {
        public virtual DateTime? Activation { get; set; }
        public virtual bool? Active { get; set; }
        public virtual bool? AdaMode { get; set; }
        public virtual bool? AlwaysDownload { get; set; }
        public virtual int? ApbLocation { get; set; }
        public virtual int? AssaCredentialFormat { get; set; }
        public virtual int? AssaFacilityCode { get; set; }
        public virtual bool? AutoActivate { get; set; }
        public virtual bool? AutoDeactivate { get; set; }
        /// <summary>
        /// Unsigned 64-bit, so a card number is never negative and can go past the int range;
        /// Settings.MaxCardSize has the same ulong type.
        /// </summary>
        public virtual ulong? CardNumber { get; set; }
        public virtual int? CardType { get; set; }
        public virtual DateTime? Created { get; set; }
        /// <summary>
        /// Not nullable, so a Credential built without setting it carries 0 rather than null.
        /// </summary>
        public virtual int CredentialFormat { get; set; }
        /// <summary>
        /// Read against CredentialType.Disabled (3), the card type whose comment says it alone
        /// keeps a disabled reason.
        /// </summary>
        public virtual int? DisabledReason { get; set; }
        public virtual bool? DontChangeApbLocation { get; set; }
        public virtual bool? DontChangeUseCount { get; set; }
        public virtual DateTime? Expiration { get; set; }
        public virtual int? FacilityCode { get; set; }
        public virtual string GsaCredential { get; set; }
        public virtual int? HostBasedMacro { get; set; }
        public virtual ulong? HotStamp { get; set; }
        public virtual int? IssueCode { get; set; }
        public virtual bool? IsTimeAttendance { get; set; }
        /// <summary>
        /// Not nullable, so an id that is never set reads as 0.
        /// </summary>
        public virtual int KeyCardID { get; set; }
        public virtual DateTime? LastAccessDate { get; set; }
        public virtual int? LastAccessEvent { get; set; }
        public virtual string LastAccessLocation { get; set; }
        /// <summary>
        /// An int, not HotStampModeType, so it can hold values outside that enum's members; 0
        /// equals WiegandNormal.
        /// </summary>
        public virtual int? Mode { get; set; }
        public virtual bool? OneFreeApbPass { get; set; }
        public virtual bool? Override { get; set; }
        public virtual Guid? PersonnelKey { get; set; }
        public virtual string PinCode { get; set; }
        public virtual bool? PinExempt { get; set; }
        public virtual DateTime? Printed { get; set; }
        public virtual string Token { get; set; }
        /// <summary>
        /// Seven separate trigger codes, each with its own failure key, from TriggerCode1 to
        /// TriggerCode7 in eErrorKeys.
        /// </summary>
        public virtual int? TriggerCode1 { get; set; }
        public virtual int? TriggerCode2 { get; set; }
        public virtual int? TriggerCode3 { get; set; }
        public virtual int? TriggerCode4 { get; set; }
        public virtual int? TriggerCode5 { get; set; }
        public virtual int? TriggerCode6 { get; set; }
        public virtual int? TriggerCode7 { get; set; }
        public virtual Guid? UniqueKey { get; set; }
        public virtual DateTime? Updated { get; set; }
        public virtual int? UseLimit { get; set; }
        public virtual DateTime? VacationDate { get; set; }
        public virtual int? VacationDuration { get; set; }
        public virtual bool? Vip { get; set; }
    }
}
