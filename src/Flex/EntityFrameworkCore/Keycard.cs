using Flex.EntityFrameworkCore.Filtering;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a Keycard record.
    /// </summary>
    public class Keycard : ILastChangeDate
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Keycard()
        {
            // APBMode, DisabledReason and the other nullable ints below start at 0, not null.
            this.APBMode = 0;
            this.ADAMode = false;
            this.DisabledReason = 0;
            // UseCount starts at 255, not 0.
            this.UseCount = 255;
            this.VacationDuration = 0;
            this.UpgradeDuration = 0;
            // A new card starts Active with FreePass set. VIP, PIN exemption and the APB and
            // use-count disables start off.
            this.Active = true;
            this.FreePass = true;
            this.VIP = false;
            this.DisableAPB = false;
            this.DisableUseCount = false;
            this.PinExempt = false;
            this.AssetGroup = 0;
            this.TriggerCode = 0;
            this.Flags = 0;
            this.RightsMask = 0;
            this.FCMode = 0;
            this.HostMacro = 0;
            this.ASSAFacCode = 0;
            this.ASSACredentialFormat = 0;
            this.AgencyCode = 0;
            this.SystemCode = 0;
            this.EFlag1 = false;
            this.EFlag2 = false;
            this.EFlag3 = false;
            this.EFlag4 = false;
            this.EFlag5 = false;
            this.EFlag6 = false;
            this.DefaultFloorType = 0;
            this.CredentialFormat = 0;
            this.EVal1 = 0;
            this.EVal2 = 0;
            this.EVal3 = 0;
            this.EVal4 = 0;
            this.EVal5 = 0;
            this.CardFlags = 0;
            // The collections start empty, not null, so callers can add to a new card straight
            // away. The setters still accept null.
            this.AxisAccessLevels = new List<AxisLevelsCredential>();
            this.GroupAccessLevels = new List<PersonnelGroupAccessLevel>();
            this.AccessLevels = new List<PersonnelAccessLevel>();
            this.ExternalSystemDownloads = new List<ExternalSystemDownload>();
        }

        /// <summary>
        /// Database column KeycardID in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int KeycardID { get; set; }

        /// <summary>
        /// Database column TenantID in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int TenantID { get; set; }

        /// <summary>
        /// Database column KeyNumber in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual ulong? KeyNumber { get; set; }

        /// <summary>
        /// Database column Site in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? Site { get; set; }

        /// <summary>
        /// Database column HotStamp in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual ulong? HotStamp { get; set; }

        /// <summary>
        /// Database column FacilityCode in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? FacilityCode { get; set; }

        /// <summary>
        /// Database column IssueCode in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? IssueCode { get; set; }

        /// <summary>
        /// Database column PIN in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? PIN { get; set; }

        /// <summary>
        /// Database column Type in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? Cardtype { get; set; }

        /// <summary>
        /// Database column StartDate in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime? StartDate { get; set; }

        /// <summary>
        /// Database column StopDate in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime? StopDate { get; set; }

        /// <summary>
        /// Database column UserID in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? UserID { get; set; }

        /// <summary>
        /// Database column APBMode in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? APBMode { get; set; }

        /// <summary>
        /// Database column ADAMode in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool ADAMode { get; set; }

        /// <summary>
        /// Database column DisabledReason in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? DisabledReason { get; set; }

        /// <summary>
        /// Database column DisabledDescription in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual string DisabledDescription { get; set; }

        /// <summary>
        /// Database column UseCount in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? UseCount { get; set; }

        /// <summary>
        /// Database column VacationDate in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime? VacationDate { get; set; }

        /// <summary>
        /// Database column UpgradeDate in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime? UpgradeDate { get; set; }

        /// <summary>
        /// Database column VacationDuration in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? VacationDuration { get; set; }

        /// <summary>
        /// Database column UpgradeDuration in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? UpgradeDuration { get; set; }

        /// <summary>
        /// Database column Active in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool Active { get; set; }

        /// <summary>
        /// Database column FreePass in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool FreePass { get; set; }

        /// <summary>
        /// Database column VIP in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool VIP { get; set; }

        /// <summary>
        /// Database column DisableAPB in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool DisableAPB { get; set; }

        /// <summary>
        /// Database column DisableUseCount in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool DisableUseCount { get; set; }

        /// <summary>
        /// Database column PinExempt in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool PinExempt { get; set; }

        /// <summary>
        /// Database column AssetGroup in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? AssetGroup { get; set; }

        /// <summary>
        /// Database column TriggerCode in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? TriggerCode { get; set; }

        /// <summary>
        /// Database column Flags in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? Flags { get; set; }

        /// <summary>
        /// Database column RightsMask in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? RightsMask { get; set; }

        /// <summary>
        /// Database column FCMode in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? FCMode { get; set; }

        /// <summary>
        /// Database column HostMacro in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? HostMacro { get; set; }

        /// <summary>
        /// Database column PIN2 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual string PIN2 { get; set; }

        /// <summary>
        /// Database column ThreatManager in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? ThreatManager { get; set; }

        /// <summary>
        /// Database column LastUsedAddress in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? LastUsedAddress { get; set; }

        /// <summary>
        /// Database column LastUsedTime in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime? LastUsedTime { get; set; }

        /// <summary>
        /// Database column DNAUSN in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? DNAUSN { get; set; }

        /// <summary>
        /// Database column EscortCode in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? EscortCode { get; set; }

        /// <summary>
        /// Database column AutoFlags in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? AutoFlags { get; set; }

        /// <summary>
        /// Database column DRARAVANReserved1 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? DRARAVANReserved1 { get; set; }

        /// <summary>
        /// Database column DRARAVANReserved2 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? DRARAVANReserved2 { get; set; }

        /// <summary>
        /// Database column CreateDate in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime? CreateDate { get; set; }

        /// <summary>
        /// Database column LastChangeDate in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime? LastChangeDate { get; set; }

        /// <summary>
        /// Database column LastAccessDate in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime? LastAccessDate { get; set; }

        /// <summary>
        /// Database column LastAccessEvent in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? LastAccessEvent { get; set; }

        /// <summary>
        /// Database column LastAccessAddr in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int? LastAccessAddr { get; set; }

        /// <summary>
        /// Database column LastPrintDate in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime? LastPrintDate { get; set; }

        /// <summary>
        /// Database column ASSAFacCode in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int ASSAFacCode { get; set; }

        /// <summary>
        /// Database column ASSACredentialFormat in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int ASSACredentialFormat { get; set; }

        /// <summary>
        /// Database column Token in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual string Token { get; set; }

        /// <summary>
        /// Database column CardNumber in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual string CardNumber { get; set; }

        /// <summary>
        /// Database column AgencyCode in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int AgencyCode { get; set; }

        /// <summary>
        /// Database column SystemCode in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int SystemCode { get; set; }

        /// <summary>
        /// Database column ISDownloadDate in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime? ISDownloadDate { get; set; }

        /// <summary>
        /// Database column LastOperator in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual string LastOperator { get; set; }

        /// <summary>
        /// Database column EFlag1 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool EFlag1 { get; set; }

        /// <summary>
        /// Database column EFlag2 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool EFlag2 { get; set; }

        /// <summary>
        /// Database column EFlag3 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool EFlag3 { get; set; }

        /// <summary>
        /// Database column EFlag4 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool EFlag4 { get; set; }

        /// <summary>
        /// Database column EFlag5 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool EFlag5 { get; set; }

        /// <summary>
        /// Database column EFlag6 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool EFlag6 { get; set; }

        /// <summary>
        /// Database column DefaultFloorType in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int DefaultFloorType { get; set; }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual Guid UniqueKey { get; set; }

        /// <summary>
        /// Database column CredentialFormat in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int CredentialFormat { get; set; }

        /// <summary>
        /// Database column OverrideCard in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual bool OverrideCard { get; set; }

        /// <summary>
        /// Database column NonUseExclusionDate in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime NonUseExclusionDate { get; set; }

        /// <summary>
        /// Database column LastAccessHdwaddr in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual string LastAccessHdwaddr { get; set; }

        /// <summary>
        /// Database column StartDateGMT in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime StartDateGMT { get; set; }

        /// <summary>
        /// Database column StopDateGMT in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual DateTime StopDateGMT { get; set; }

        /// <summary>
        /// Database column EVal1 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int EVal1 { get; set; }

        /// <summary>
        /// Database column EVal2 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int EVal2 { get; set; }

        /// <summary>
        /// Database column EVal3 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int EVal3 { get; set; }

        /// <summary>
        /// Database column EVal4 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int EVal4 { get; set; }

        /// <summary>
        /// Database column EVal5 in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int EVal5 { get; set; }

        /// <summary>
        /// Database column MobileID in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual string MobileID { get; set; }

        /// <summary>
        /// Database column CardFlags in table cpodbo.Flex_Keycards
        /// </summary>
        public virtual int CardFlags { get; set; }

        /// <summary>
        /// These navigation properties are declared nullable even though the constructor fills the
        /// lists. Personnel, SchindlerCard and ThyssenKruppFloor start null. Keycard has no Equals
        /// override, so two loaded instances of the same KeycardID are distinct objects.
        /// </summary>
        public virtual IList<AxisLevelsCredential>? AxisAccessLevels { get; set; }
        public virtual Personnel? Personnel { get; set; }
        public virtual IList<PersonnelGroupAccessLevel>? GroupAccessLevels { get; set; }
        public virtual IList<PersonnelAccessLevel>? AccessLevels { get; set; }
        public virtual IList<ExternalSystemDownload>? ExternalSystemDownloads { get; set; }
        public virtual SchindlerCard? SchindlerCard { get; set; }
        public virtual TKEFloor? ThyssenKruppFloor { get; set; }
    }
}
