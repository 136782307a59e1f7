using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : DSRAccessPoint table class.
 * 
 *  DSRAccessPoint table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// DSRAccessPoint table class
    /// </summary>
    public class DSRAccessPoint 
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DSRAccessPoint() {
            // Every status, mask and flag int starts at 0 explicitly, even though that matches the
            // int default. A new access point reads offline (OnLine 0), with no tamper, no lock or
            // door state bits and no host macro. Confirmed, DSRID, CreateDate, LastChange and
            // UniqueKey are not set and keep their type defaults. The string state fields such as
            // LockState and DoorState stay null and are separate from their integer masks, and
            // nothing here keeps the two in step.
            this.Status = 0;
            this.FirmwareTampered = 0;
            this.DoorMode = 0;
            this.OnLine = 0;
            this.LockStateMask = 0;
            this.DoorStateMask = 0;
            this.SyncStatusMask = 0;
            this.SecurityLevel = 0;
            this.ExcludeFromAlarmProcessing = 0;
            this.AlternatePriority = 0;
            this.HostMacroID = 0;
        }

        /// <summary>
        /// ID property: Primary Key
        /// </summary>
        public virtual int ID { get; set; }

        /// <summary>
        /// DSRID property: 
        /// </summary>
        public virtual int DSRID { get; set; }

        /// <summary>
        /// DSRUniqueKey property: 
        /// </summary>
        public virtual string DSRUniqueKey { get; set; }

        /// <summary>
        /// Status property: 
        /// </summary>
        public virtual int Status { get; set; }

        /// <summary>
        /// SerialNumber property: 
        /// </summary>
        public virtual string SerialNumber { get; set; }

        /// <summary>
        /// DoorType property: 
        /// </summary>
        public virtual string DoorType { get; set; }

        /// <summary>
        /// Description property: 
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Confirmed property: 
        /// </summary>
        public virtual int Confirmed { get; set; }

        /// <summary>
        /// SyncStatus property: 
        /// </summary>
        public virtual string SyncStatus { get; set; }

        /// <summary>
        /// LastSeen property: 
        /// </summary>
        public virtual DateTime? LastSeen { get; set; }

        /// <summary>
        /// LastCommError property: 
        /// </summary>
        public virtual DateTime? LastCommError { get; set; }

        /// <summary>
        /// CryptoAlgorithm property: 
        /// </summary>
        public virtual int? CryptoAlgorithm { get; set; }

        /// <summary>
        /// SecretKey property: 
        /// </summary>
        public virtual string SecretKey { get; set; }

        /// <summary>
        /// KeyLifeSpan property: 
        /// </summary>
        public virtual int? KeyLifeSpan { get; set; }

        /// <summary>
        /// LockState property: 
        /// </summary>
        public virtual string LockState { get; set; }

        /// <summary>
        /// DoorState property: 
        /// </summary>
        public virtual string DoorState { get; set; }

        /// <summary>
        /// FirmwareVersion property: 
        /// </summary>
        public virtual string FirmwareVersion { get; set; }

        /// <summary>
        /// BatteryStatus property: 
        /// </summary>
        public virtual string BatteryStatus { get; set; }

        /// <summary>
        /// BatteryLevel property: 
        /// </summary>
        public virtual string BatteryLevel { get; set; }

        /// <summary>
        /// FirmwareTampered property: 
        /// </summary>
        public virtual int FirmwareTampered { get; set; }

        /// <summary>
        /// DoorMode property: 
        /// </summary>
        public virtual int DoorMode { get; set; }

        /// <summary>
        /// OnLine property: 
        /// </summary>
        public virtual int OnLine { get; set; }

        /// <summary>
        /// LockStateMask property: 
        /// </summary>
        public virtual int LockStateMask { get; set; }

        /// <summary>
        /// DoorStateMask property: 
        /// </summary>
        public virtual int DoorStateMask { get; set; }

        /// <summary>
        /// SyncStatusMask property: 
        /// </summary>
        public virtual int SyncStatusMask { get; set; }

        /// <summary>
        /// CreateDate property: 
        /// </summary>
        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// CreateUser property: 
        /// </summary>
        public virtual string CreateUser { get; set; }

        /// <summary>
        /// LastChange property: 
        /// </summary>
        public virtual DateTime LastChange { get; set; }

        /// <summary>
        /// LastChangeUser property: 
        /// </summary>
        public virtual string LastChangeUser { get; set; }

        /// <summary>
        /// SecurityLevel property: 
        /// </summary>
        public virtual int SecurityLevel { get; set; }

        /// <summary>
        /// ExcludeFromAlarmProcessing property: 
        /// </summary>
        public virtual int ExcludeFromAlarmProcessing { get; set; }

        /// <summary>
        /// AlternatePriority property: 
        /// </summary>
        public virtual int AlternatePriority { get; set; }

        /// <summary>
        /// AlarmText property: 
        /// </summary>
        public virtual string AlarmText { get; set; }

        /// <summary>
        /// HostMacroID property: 
        /// </summary>
        public virtual int HostMacroID { get; set; }

        /// <summary>
        /// CoinCellVoltage property: 
        /// </summary>
        public virtual string CoinCellVoltage { get; set; }

        /// <summary>
        /// DCVoltage property: 
        /// </summary>
        public virtual string DCVoltage { get; set; }

        /// <summary>
        /// ExpectedDrainDate property: 
        /// </summary>
        public virtual DateTime? ExpectedDrainDate { get; set; }

        /// <summary>
        /// UniqueKey property: 
        /// </summary>
        public virtual System.Guid UniqueKey { get; set; }

        /// <summary>
        /// HomePage property:
        /// </summary>
        public virtual string HomePage { get; set; }

        /// <summary>
        /// DSRDSR property: 
        /// </summary>
        public virtual DSRDSR DSRDSR { get; set; }
    }
}
