/*
 * Holds one subcontroller row under a site and controller, with hardware settings, state values,
 * network addresses and lists of input points, output points, readers and doors. Identity is the
 * triple Site, Controller and Subcontroller1: Equals and GetHashCode use only these, so an
 * instance stored as a dictionary key or set member must not have them changed while stored. The
 * constructor gives most nullable settings concrete defaults and starts every list empty.
 */
using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class Subcontroller
    {
        public Subcontroller()
        {
            // DistributionMask starts at 255, with all eight low bits set; Enabled starts at 1 and
            // EMax at 3, and the other numeric defaults are 0.
            DistributionMask = 255;
            Enabled = 1;
            Flags = 0;
            Address = 0;
            EMax = 3;
            SIONextIn = 0;
            SIONextOut = 0;
            SIONextRdr = 0;
            AltMsg1 = 0;
            AltMsg2 = 0;
            CurrState = 0;
            CurrTampers = 0;
            RightsMask = 0;
            HostMacro = 0;
            AddrMode = 0;
            MasterSlave = 0;
            HardwareID = 0;

            // Empty lists let callers add points, readers and doors to a new subcontroller without
            // null checks.
            InputPoints = new List<InputPoint>();
            OutputPoints = new List<OutputPoint>();
            Readers = new List<Reader>();
            Doors = new List<Door>();
        }

        public virtual int Site { get; set; }
        public virtual int Controller { get; set; }
        public virtual int Subcontroller1 { get; set; }
        public virtual string Description { get; set; }
        public virtual int? Model { get; set; }
        public virtual string SerialNumber { get; set; }
        public virtual int? MSP1Port { get; set; }
        public virtual int? OutChannel { get; set; }
        public virtual int? InChannel { get; set; }
        public virtual int DistributionMask { get; set; }
        public virtual string HomePage { get; set; }
        public virtual string AlarmText { get; set; }
        public virtual short? Enabled { get; set; }
        public virtual int? Flags { get; set; }
        public virtual int? Address { get; set; }
        public virtual int? EMax { get; set; }
        public virtual int? SIONextIn { get; set; }
        public virtual int? SIONextOut { get; set; }
        public virtual int? SIONextRdr { get; set; }
        public virtual int? AltMsg1 { get; set; }
        public virtual int? AltMsg2 { get; set; }
        public virtual int? CurrState { get; set; }
        public virtual int? CurrTampers { get; set; }
        public virtual int? RightsMask { get; set; }
        public virtual bool? NotCommunicating { get; set; }
        public virtual int? HostMacro { get; set; }
        public virtual decimal? PackedAddress { get; set; }
        public virtual int? DNAUSN { get; set; }
        public virtual decimal? TSMacroID { get; set; }
        public virtual bool? ReverseInputPolling { get; set; }
        public virtual string IPAddress { get; set; }
        public virtual string MACAddress { get; set; }
        public virtual int AddrMode { get; set; }
        public virtual int MasterSlave { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual int HardwareID { get; set; }

        /// <summary>
        /// ControllerRecord is a navigation; nothing here checks that its keys match Site and
        /// Controller.
        /// </summary>
        public virtual Controller ControllerRecord { get; set; }
        public virtual IList<InputPoint> InputPoints { get; set; }
        public virtual IList<OutputPoint> OutputPoints { get; set; }
        public virtual IList<Reader> Readers { get; set; }
        public virtual IList<Door> Doors { get; set; }

        public override bool Equals(object obj)
        {
            // A null argument or another type returns false; all other fields are ignored, so rows
            // with equal keys but different settings compare equal.
            var c = obj as Subcontroller;
            if (c == null)
            {
                return false;
            }
            if (!object.Equals(this.Site, c.Site)) { return false; }
            if (!object.Equals(this.Controller, c.Controller)) { return false; }
            if (!object.Equals(this.Subcontroller1, c.Subcontroller1)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash folds the keys as ((91 + Site) * 7 + Controller) * 7 + Subcontroller1; for
            // 1, 2, 3 that is (644 + 2) * 7 + 3 = 4525. Large keys wrap around in C#'s default
            // unchecked context instead of throwing.
            var iRslt = 13 * 7;
            iRslt = (iRslt + this.Site.GetHashCode()) * 7;
            iRslt = (iRslt + this.Controller.GetHashCode()) * 7;
            iRslt = iRslt + this.Subcontroller1.GetHashCode();

            return iRslt;
        }
    }
}
