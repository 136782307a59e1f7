/*
 * Holds one door record as a flat set of settable properties: identity numbers (Site, GatewayID,
 * DeviceID, DoorId) beside a Guid UniqueKey, display and alarm text, reader and card format
 * switches, lock and reader hardware details, Wi-Fi settings and connection times. The only
 * behaviour is the constructor, which sets starting values. A door points up through EngageSite
 * and EngageGateway references, while each of those types keeps an EngageDoors list, so a door can
 * be reached from either side. All properties are virtual, so a derived type can override them.
 */
using Microsoft.Data.SqlClient.DataClassification;
using System;
using System.ComponentModel;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// There is no Equals override here, so two door objects compare by reference even when every
    /// property matches, unlike EngageGateway and EngageDoorCredential.
    /// </summary>
    public class EngageDoor
    {
        public virtual Guid UniqueKey { get; set; }
        public virtual int Site { get; set; }
        public virtual int GatewayID { get; set; }
        public virtual int DeviceID { get; set; }
        public virtual int DoorId { get; set; }
        public virtual string? Description { get; set; }
        public virtual string? Name { get; set; }
        public virtual string? HomePage { get; set; }
        public virtual string? AlarmText { get; set; }
        public virtual string? AlarmMedia { get; set; }
        public virtual int SecLevel { get; set; }
        public virtual int Priority { get; set; }
        public virtual int HostMacro { get; set; }
        public virtual int Camera { get; set; }
        public virtual int NoLoadHomePage { get; set; }
        public virtual int TimeScheduleSet { get; set; }
        public virtual string? TimeZoneId { get; set; }
        public virtual int ExtendedMode { get; set; }
        /// <summary>
        /// These four are nullable ints, so null can stand apart from 0; the constructor leaves
        /// them null.
        /// </summary>
        public virtual int? MaxStrike { get; set; }
        public virtual int? StrikeMode { get; set; }
        public virtual int? DelayToClose { get; set; }
        public virtual int? ADAStrikeHeld { get; set; }
        public virtual bool FirstManIn { get; set; }
        public virtual int BattFailState { get; set; }
        public virtual bool BlinkIntLedLocked { get; set; }
        public virtual bool PrivacyRapidBlink { get; set; }
        public virtual bool DaylightSavings { get; set; }
        public virtual int WifiAlertEnable { get; set; }
        public virtual int WifiAlertSelection { get; set; }
        public virtual bool DposEnable { get; set; }
        public virtual int ReaderSensitivity { get; set; }
        public virtual bool BeeperEnable { get; set; }
        public virtual bool HidEnable { get; set; }
        public virtual bool CasiEnable { get; set; }
        public virtual bool Ge4001Enable { get; set; }
        public virtual bool Ge4002Enable { get; set; }
        public virtual bool AwidEnable { get; set; }
        public virtual bool MifareUidEnable { get; set; }
        public virtual bool MifareEnable { get; set; }
        public virtual bool MifarePlusEnable { get; set; }
        public virtual bool MifareNocEnable { get; set; }
        public virtual bool IclassUidEnable { get; set; }
        public virtual bool IclassUid40bitEnable { get; set; }
        /// <summary>
        /// Unlike the neighbouring reader switches, this one is an int rather than a bool, so it
        /// can hold more than two values.
        /// </summary>
        public virtual int Iclass64bitCSNEnable { get; set; }
        public virtual string? SiteReference { get; set; }
        public virtual string? GatewayReference { get; set; }
        public virtual string? DeviceReference { get; set; }
        public virtual string? FriendlyName { get; set; }
        public virtual string? DeviceType { get; set; }
        public virtual string? SerialNumberShort { get; set; }
        public virtual string? SerialNumberLong { get; set; }
        public virtual string? LinkID { get; set; }
        public virtual int UnlockTZ { get; set; }
        public virtual bool DatabaseUnsorted { get; set; }
        public virtual string? MacAddress { get; set; }
        public virtual string? Lockmfgdt { get; set; }
        public virtual string? Lockhwver { get; set; }
        public virtual string? Lockfw { get; set; }
        public virtual string? Rdrmfgdt { get; set; }
        public virtual string? Rdrhwver { get; set; }
        public virtual string? Rdrfw { get; set; }
        public virtual string? BatteryVoltage { get; set; }
        public virtual bool Wifi { get; set; }
        public virtual bool ConfirmedWifi { get; set; }
        public virtual string? SSIDName { get; set; }
        public virtual int WifiCallBackFrequency { get; set; }
        public virtual string? WifiUserName { get; set; }
        public virtual string? WifiPassword { get; set; }
        public virtual int WifiSecurity { get; set; }
        /// <summary>
        /// These times are nullable and stay null until assigned.
        /// </summary>
        public virtual DateTime? WifiUpdateStartTime { get; set; }
        public virtual DateTime? LastSeen { get; set; }
        public virtual DateTime? NextConnectTime { get; set; }
        public virtual string? FwUrlOverride { get; set; }
        public virtual DateTime? FwNextUpdate { get; set; }
        /// <summary>
        /// Both references start null, and the Site and GatewayID numbers above are set on their
        /// own; nothing in this class keeps the numbers and the references in step.
        /// </summary>
        public virtual EngageSite? EngageSite { get; set; }
        public virtual EngageGateway? EngageGateway { get; set; }

        /// <summary>
        /// The zero assignments repeat the value every int already starts with, so the only
        /// starting value that changes is WifiCallBackFrequency.
        /// </summary>
        public EngageDoor()
        {
            DoorId = 0;
            SecLevel = 0;
            Priority = 0;
            HostMacro = 0;
            Camera = 0;
            NoLoadHomePage = 0;
            TimeScheduleSet = 0;
            UnlockTZ = 0;
            // A new door gets a WifiCallBackFrequency of 24 rather than 0.
            WifiCallBackFrequency = 24;
            WifiSecurity = 0;
        }

    }
}
