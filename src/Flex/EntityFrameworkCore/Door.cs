using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : Door table class.
 * 
 *  Door table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Door table class
    /// </summary>
    public class Door 
    {
        /// <summary>
        /// constructor
        /// </summary>
        public Door() { 
            // The defaults split in two groups. Site, SSP, most flags, triggers, octets and modes
            // start at 0, while SecurityAccessCtrlrID, OperatorDsplCtrlrID, VerificationLoc,
            // BoardingFR, BoardingFloor and CardReaderNumber start at 1. Code that checks for an
            // unconfigured door must not treat 1 in those six as a value someone set. Several
            // nullable fields, such as ReaderSIO, Priority and RightsMask, are given 0 rather than
            // left null, so a new door reads 0 there instead of null.
            this.Site = 0;
            this.SSP = 0;
            this.Elevator = false;
            this.ReaderSIO = 0;
            this.ReaderNumber = 0;
            this.CardDataFormat = 0;
            this.Priority = 0;
            this.Camera = 0;
            this.DoorFlags = 0;
            this.HostMacro = 0;
            this.CurrState = 0;
            this.RightsMask = 0;
            // NotCommunicating starts true, so a new door reports no communication until something
            // clears the flag.
            this.NotCommunicating = true;
            this.ExtFlags = 0;
            this.TSActivateTrigger = 0;
            this.TSDeactivateTrigger = 0;
            this.ExtendedMode = 0;
            this.TSFBActivateTrigger = 0;
            this.TSFBDeActivateTrigger = 0;
            this.Octet1 = 0;
            this.Octet2 = 0;
            this.Octet3 = 0;
            this.Octet4 = 0;
            this.NDEDoorType = 0;
            this.PIVModes = 0;
            this.SecurityAccessCtrlrID = 1;
            this.OperatorDsplCtrlrID = 1;
            this.FloorOffset = 0;
            this.VerificationLoc = 1;
            this.BoardingFR = 1;
            this.BoardingFloor = 1;
            this.CardReaderNumber = 1;
            // The child collections start empty so points and readers can be added straight away.
            // ControllerRecord, MPGDetail and Subcontroller stay null until they are loaded or
            // assigned. DoorID, DistributionMask, CreateDate and UniqueKey are not set, so they
            // keep their type defaults until the caller supplies them.
            this.InputPoints = new List<InputPoint>();
            this.Readers = new List<Reader>();
            this.OutputPoints = new List<OutputPoint>();
        }

        /// <summary>
        /// Site property: Composite Primary Key
        /// </summary>
        public virtual int Site { get; set; }

        /// <summary>
        /// SSP property: Composite Primary Key
        /// </summary>
        public virtual int SSP { get; set; }

        /// <summary>
        /// DoorID property: Composite Primary Key
        /// </summary>
        public virtual int DoorID { get; set; }

        /// <summary>
        /// Elevator property: 
        /// </summary>
        public virtual bool Elevator { get; set; }

        /// <summary>
        /// Name property: 
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Description property: 
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// DistributionMask property: 
        /// </summary>
        public virtual int DistributionMask { get; set; }

        /// <summary>
        /// Configuration property: 
        /// </summary>
        public virtual int? Configuration { get; set; }

        /// <summary>
        /// PairReader property: 
        /// </summary>
        public virtual int? PairReader { get; set; }

        /// <summary>
        /// StrikeSIO property: 
        /// </summary>
        public virtual int? StrikeSIO { get; set; }

        /// <summary>
        /// StrikeNumber property: 
        /// </summary>
        public virtual int? StrikeNumber { get; set; }

        /// <summary>
        /// MinStrike property: 
        /// </summary>
        public virtual int? MinStrike { get; set; }

        /// <summary>
        /// MaxStrike property: 
        /// </summary>
        public virtual int? MaxStrike { get; set; }

        /// <summary>
        /// StrikeMode property: 
        /// </summary>
        public virtual int? StrikeMode { get; set; }

        /// <summary>
        /// ReaderSIO property: 
        /// </summary>
        public virtual int? ReaderSIO { get; set; }

        /// <summary>
        /// ReaderNumber property: 
        /// </summary>
        public virtual int? ReaderNumber { get; set; }

        /// <summary>
        /// DoorSIO property: 
        /// </summary>
        public virtual int? DoorSIO { get; set; }

        /// <summary>
        /// DoorNumber property: 
        /// </summary>
        public virtual int? DoorNumber { get; set; }

        /// <summary>
        /// DelayToClose property: 
        /// </summary>
        public virtual int? DelayToClose { get; set; }

        /// <summary>
        /// REX0SIO property: 
        /// </summary>
        public virtual int? REX0SIO { get; set; }

        /// <summary>
        /// REX0Number property: 
        /// </summary>
        public virtual int? REX0Number { get; set; }

        /// <summary>
        /// REX1SIO property: 
        /// </summary>
        public virtual int? REX1SIO { get; set; }

        /// <summary>
        /// REX1Number property: 
        /// </summary>
        public virtual int? REX1Number { get; set; }

        /// <summary>
        /// REX0Timezone property: 
        /// </summary>
        public virtual int? REX0Timezone { get; set; }

        /// <summary>
        /// REX1Timezone property: 
        /// </summary>
        public virtual int? REX1Timezone { get; set; }

        /// <summary>
        /// AltRdrSIO property: 
        /// </summary>
        public virtual int? AltRdrSIO { get; set; }

        /// <summary>
        /// AltRdrNumber property: 
        /// </summary>
        public virtual int? AltRdrNumber { get; set; }

        /// <summary>
        /// AltRdrSpecification property: 
        /// </summary>
        public virtual int? AltRdrSpecification { get; set; }

        /// <summary>
        /// CardDataFormat property: 
        /// </summary>
        public virtual byte? CardDataFormat { get; set; }

        /// <summary>
        /// AntiPassbackMode property: 
        /// </summary>
        public virtual int? AntiPassbackMode { get; set; }

        /// <summary>
        /// APBAreaIN property: 
        /// </summary>
        public virtual int? APBAreaIN { get; set; }

        /// <summary>
        /// APBAreaTO property: 
        /// </summary>
        public virtual int? APBAreaTO { get; set; }

        /// <summary>
        /// Flags property: 
        /// </summary>
        public virtual int? Flags { get; set; }

        /// <summary>
        /// OfflineMode property: 
        /// </summary>
        public virtual int? OfflineMode { get; set; }

        /// <summary>
        /// DefaultMode property: 
        /// </summary>
        public virtual int? DefaultMode { get; set; }

        /// <summary>
        /// DefaultLEDMode property: 
        /// </summary>
        public virtual int? DefaultLEDMode { get; set; }

        /// <summary>
        /// PreAlarm property: 
        /// </summary>
        public virtual int? PreAlarm { get; set; }

        /// <summary>
        /// APBDelay property: 
        /// </summary>
        public virtual int? APBDelay { get; set; }

        /// <summary>
        /// ADAStrikeTime property: 
        /// </summary>
        public virtual int? ADAStrikeTime { get; set; }

        /// <summary>
        /// ADAStrikeHeld property: 
        /// </summary>
        public virtual int? ADAStrikeHeld { get; set; }

        /// <summary>
        /// HomePage property: 
        /// </summary>
        public virtual string HomePage { get; set; }

        /// <summary>
        /// AlarmText property: 
        /// </summary>
        public virtual string AlarmText { get; set; }

        /// <summary>
        /// Priority property: 
        /// </summary>
        public virtual int? Priority { get; set; }

        /// <summary>
        /// Camera property: 
        /// </summary>
        public virtual int? Camera { get; set; }

        /// <summary>
        /// DoorFlags property: 
        /// </summary>
        public virtual int? DoorFlags { get; set; }

        /// <summary>
        /// HostMacro property: 
        /// </summary>
        public virtual int? HostMacro { get; set; }

        /// <summary>
        /// CurrState property: 
        /// </summary>
        public virtual int? CurrState { get; set; }

        /// <summary>
        /// RightsMask property: 
        /// </summary>
        public virtual int? RightsMask { get; set; }

        /// <summary>
        /// NotCommunicating property: 
        /// </summary>
        public virtual bool? NotCommunicating { get; set; }

        /// <summary>
        /// DenyCountFlags property: 
        /// </summary>
        public virtual int? DenyCountFlags { get; set; }

        /// <summary>
        /// DenyCountTime property: 
        /// </summary>
        public virtual int? DenyCountTime { get; set; }

        /// <summary>
        /// AlarmMedia property: 
        /// </summary>
        public virtual string AlarmMedia { get; set; }

        /// <summary>
        /// ThreatManager property: 
        /// </summary>
        public virtual int? ThreatManager { get; set; }

        /// <summary>
        /// PackedAddress property: 
        /// </summary>
        public virtual decimal? PackedAddress { get; set; }

        /// <summary>
        /// DNAUSN property: 
        /// </summary>
        public virtual int? DNAUSN { get; set; }

        /// <summary>
        /// TSMacroID property: 
        /// </summary>
        public virtual decimal? TSMacroID { get; set; }

        /// <summary>
        /// ExtFlags property: 
        /// </summary>
        public virtual int? ExtFlags { get; set; }

        /// <summary>
        /// TSActivateTrigger property: 
        /// </summary>
        public virtual int? TSActivateTrigger { get; set; }

        /// <summary>
        /// TSDeactivateTrigger property: 
        /// </summary>
        public virtual int? TSDeactivateTrigger { get; set; }

        /// <summary>
        /// ExtendedMode property: 
        /// </summary>
        public virtual int ExtendedMode { get; set; }

        /// <summary>
        /// SerialNumber property: 
        /// </summary>
        public virtual string SerialNumber { get; set; }

        /// <summary>
        /// CreateDate property: 
        /// </summary>
        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// TSFBActivateTrigger property: 
        /// </summary>
        public virtual int? TSFBActivateTrigger { get; set; }

        /// <summary>
        /// TSFBDeActivateTrigger property: 
        /// </summary>
        public virtual int? TSFBDeActivateTrigger { get; set; }

        /// <summary>
        /// Octet1 property: 
        /// </summary>
        public virtual int Octet1 { get; set; }

        /// <summary>
        /// Octet2 property: 
        /// </summary>
        public virtual int Octet2 { get; set; }

        /// <summary>
        /// Octet3 property: 
        /// </summary>
        public virtual int Octet3 { get; set; }

        /// <summary>
        /// Octet4 property: 
        /// </summary>
        public virtual int Octet4 { get; set; }

        /// <summary>
        /// UniqueKey property: 
        /// </summary>
        public virtual System.Guid UniqueKey { get; set; }

        /// <summary>
        /// Notes property: 
        /// </summary>
        public virtual string Notes { get; set; }

        /// <summary>
        /// NDEDoorType property: 
        /// </summary>
        public virtual int NDEDoorType { get; set; }

        /// <summary>
        /// PIVModes property: 
        /// </summary>
        public virtual int PIVModes { get; set; }

        /// <summary>
        /// SecurityAccessCtrlrID property: 
        /// </summary>
        public virtual int SecurityAccessCtrlrID { get; set; }

        /// <summary>
        /// OperatorDsplCtrlrID property: 
        /// </summary>
        public virtual int OperatorDsplCtrlrID { get; set; }

        /// <summary>
        /// FloorOffset property: 
        /// </summary>
        public virtual int FloorOffset { get; set; }

        /// <summary>
        /// VerificationLoc property: 
        /// </summary>
        public virtual int VerificationLoc { get; set; }

        /// <summary>
        /// BoardingFR property: 
        /// </summary>
        public virtual int BoardingFR { get; set; }

        /// <summary>
        /// BoardingFloor property: 
        /// </summary>
        public virtual int BoardingFloor { get; set; }

        /// <summary>
        /// CardReaderNumber property: 
        /// </summary>
        public virtual int CardReaderNumber { get; set; }

        /// <summary>
        /// BattVoltage property: 
        /// </summary>
        public virtual float? BattVoltage { get; set; }

        /// <summary>
        /// DoorUdf property:
        /// </summary>
        public virtual string DoorUdf { get; set; }

        /// <summary>
        /// ControllerRecord property: 
        /// </summary>
        public virtual Controller ControllerRecord { get; set; }

        /// <summary>
        /// InputPoints property: 
        /// </summary>
        public virtual IList<InputPoint> InputPoints { get; set; }

        /// <summary>
        /// Readers property: 
        /// </summary>
        public virtual IList<Reader> Readers { get; set; }

        /// <summary>
        /// OutputPoints property: 
        /// </summary>
        public virtual IList<OutputPoint> OutputPoints { get; set; }

        /// <summary>
        /// MPGDetail property: 
        /// </summary>
        public virtual MPGDetail MPGDetail { get; set; }

        /// <summary>
        /// Subcontroller property: 
        /// </summary>
        public virtual Subcontroller Subcontroller { get; set; }

        /// <summary>
        /// override Object Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            // Doors compare equal only when Site, SSP and DoorID all match; name, configuration
            // and state are ignored. DoorID is not set in the constructor, so two new doors with
            // default Site and SSP compare equal until DoorID is assigned.
            Door t = obj as Door;
            if (t == null)
                return false;
            if (!Object.Equals(this.Site, t.Site))
                return false;
            if (!Object.Equals(this.SSP, t.SSP))
                return false;
            if (!Object.Equals(this.DoorID, t.DoorID))
                return false;
            return true;
        }

        /// <summary>
        /// Get the hash code for this class
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            // The hash is folded in the same order as the three key fields in Equals. Changing
            // Site, SSP or DoorID after the door is placed in a hashed collection strands it under
            // its old hash. For example, Site 1, SSP 2 and DoorID 3 give ((13*7+1)*7+2)*7+3, which
            // is 4525.
            int hash = 13;
            hash = (hash * 7) + this.Site.GetHashCode();
            hash = (hash * 7) + this.SSP.GetHashCode();
            hash = (hash * 7) + this.DoorID.GetHashCode();
            return hash;
        }
    }
}
