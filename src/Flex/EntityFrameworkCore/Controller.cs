/*
 * Holds one controller's full configuration: addressing and connection settings, an alternate
 * port, a block of Qty counts, firmware and hardware identity fields, status fields such as
 * CurrState and NotCommunicating, and the lists of child objects attached to it. The constructor
 * gives most settings fixed starting values and every child list an empty list, so a new
 * controller can be filled in piece by piece without null checks on its collections. Identity
 * rests only on Site and Controller1. Equals and GetHashCode read exactly those two fields, so
 * equal instances always share a hash.
 */
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class Controller
    {
        public Controller()
        {

            // Retry count, GMToffset, daylight flag, offline time, flags and precision count all
            // start at 0. PollDelay and RetLowestEscort are not assigned here, so they begin at 0
            // and false by type default.
            this.RetryCount = 0;
            this.GMToffset = 0;
            this.DaylightSavings = 0;
            this.OfflineTime = 0;
            this.ControllerFlags = 0;
            this.PrecisionQty = 0;
            // PinDigits starts at 6 rather than 0.
            this.PinDigits = 6;
            // The Qty block starts with fixed counts, for example 5000 for transactions and cards,
            // 512 each for QtyMP and QtyCP, 64 for QtyACR and 255 for QtyACLevels. Only the two
            // elevator counts start at 0.
            this.QtyTransactions = 5000;
            this.QtySIOs = 32;
            this.QtyMP = 512;
            this.QtyCP = 512;
            this.QtyACR = 64;
            this.QtyACLevels = 255;
            this.QtyTriggers = 128;
            this.QtyProcedures = 128;
            this.QtyTimezones = 50;
            this.QtyMSP1 = 1;
            this.QtyHolidays = 100;
            this.QtyCards = 5000;
            this.QtyMonitorPtGrps = 32;
            this.QtyElevatorFloors = 0;
            this.QtyElevatorAccessLevels = 0;
            // UnreportedTrans is a separate setting starting at 50000; it is not derived from
            // QtyTransactions, so changing one leaves the other as it was.
            this.UnreportedTrans = 50000;
            // The alternate port starts disabled, with zero connection type, retries and poll
            // delay. AltPortCommString is not set here and stays null.
            this.AltPortsEnable = false;
            this.AltConnectionType = 0;
            this.AltPortRetryCount = 0;
            this.AltPortPollDelay = 0;
            // DistributionMask starts at 255, that is binary 11111111, and both port baud rates
            // start at 38400.
            this.DistributionMask = 255;
            this.Port1Baud = 38400;
            this.Port2Baud = 38400;
            // The status fields start at 0 and NotCommunicating starts at false instead of null.
            // The nullable fields not listed here, such as PhysicalAddress, ControllerType,
            // BaudRate, ChannelID, ConnectionType, PackedAddress, DNAUSN, TSMacroID and
            // ConnectSSP, start null.
            this.CurrState = 0;
            this.CurrTampers = 0;
            this.RightsMask = 0;
            this.NotCommunicating = false;
            this.HostMacro = 0;
            // QtyALPerCard sits apart from the Qty block above and starts at 32.
            this.QtyALPerCard = 32;
            // Firmware version, card byte size, floor settings, service types and the hardware
            // identity fields start at 0.
            this.FirmwareVerMin = 0;
            this.FirmwareVerMaj = 0;
            this.LargeCardBytes = 0;
            this.FloorOffset = 0;
            this.FloorFlags = 0;
            this.SrvcType = 0;
            this.ProductID = 0;
            this.SerialNumber = 0;
            this.ForceLPidentity = 0;
            this.DipSwitch = 0;
            // The escort and multicard timeouts both start at 15, the only non-zero values in this
            // stretch.
            this.EscortTimeout = 15;
            this.MulticardTimeout = 15;
            this.ElSrvcType = 0;
            this.AperioTLS = 0;
            // All fourteen child lists, including CardFormats, start empty. The three single
            // references TimeSchedulesSet, SiteRecord and ChannelRecord are not set and start
            // null.
            this.Subcontrollers = new List<Subcontroller>();
            this.Doors = new List<Door>();
            this.MPGs = new List<MPG>();
            this.Floors = new List<Floor>();
            this.Triggers = new List<Trigger>();
            this.CardFormats = new List<ControllerCard>();
            this.InputPoints = new List<InputPoint>();
            this.Readers = new List<Reader>();
            this.OutputPoints = new List<OutputPoint>();
            this.AccessAreas = new List<AccessArea>();
            this.AccessLevelGroups = new List<AccessLevelGroup>();
            this.AccessLevelDescriptions = new List<AccessLevelDescription>();
            this.MacroDescriptions = new List<MacroDescription>();
            this.FloorGroups = new List<FloorGroup>();
        }

        public virtual int Site { get; set; }
        /// <summary>
        /// Together with Site, this field forms the whole identity used by Equals and GetHashCode.
        /// </summary>
        public virtual int Controller1 { get; set; }
        public virtual System.Nullable<int> PhysicalAddress { get; set; }
        public virtual System.Nullable<int> ControllerType { get; set; }
        public virtual string Description { get; set; }
        public virtual System.Nullable<int> BaudRate { get; set; }
        /// <summary>
        /// ChannelID is a nullable byte, the same type as Channel.Channel1, while Channel.ChannelID
        /// is an int.
        /// </summary>
        public virtual System.Nullable<byte> ChannelID { get; set; }
        public virtual System.Nullable<int> ConnectionType { get; set; }
        public virtual int RetryCount { get; set; }
        public virtual int PollDelay { get; set; }
        public virtual string Password { get; set; }
        public virtual int GMToffset { get; set; }
        public virtual int DaylightSavings { get; set; }
        public virtual int OfflineTime { get; set; }
        public virtual int ControllerFlags { get; set; }
        public virtual int PrecisionQty { get; set; }
        public virtual int PinDigits { get; set; }
        public virtual int QtyTransactions { get; set; }
        public virtual int QtySIOs { get; set; }
        public virtual int QtyMP { get; set; }
        public virtual int QtyCP { get; set; }
        public virtual int QtyACR { get; set; }
        public virtual int QtyACLevels { get; set; }
        public virtual int QtyTriggers { get; set; }
        public virtual int QtyProcedures { get; set; }
        public virtual int QtyTimezones { get; set; }
        public virtual int QtyMSP1 { get; set; }
        public virtual int QtyHolidays { get; set; }
        public virtual int QtyCards { get; set; }
        public virtual int QtyMonitorPtGrps { get; set; }
        public virtual int QtyElevatorFloors { get; set; }
        public virtual int QtyElevatorAccessLevels { get; set; }
        public virtual int UnreportedTrans { get; set; }
        public virtual string CommString { get; set; }
        public virtual bool AltPortsEnable { get; set; }
        public virtual int AltConnectionType { get; set; }
        public virtual int AltPortRetryCount { get; set; }
        public virtual int AltPortPollDelay { get; set; }
        public virtual string AltPortCommString { get; set; }
        public virtual int DistributionMask { get; set; }
        public virtual string HomePage { get; set; }
        public virtual string AlarmText { get; set; }
        public virtual System.Nullable<int> Port1Baud { get; set; }
        public virtual System.Nullable<int> Port2Baud { get; set; }
        public virtual System.Nullable<int> CurrState { get; set; }
        public virtual System.Nullable<int> CurrTampers { get; set; }
        public virtual System.Nullable<int> RightsMask { get; set; }
        public virtual System.Nullable<bool> NotCommunicating { get; set; }
        public virtual System.Nullable<int> HostMacro { get; set; }
        public virtual System.Nullable<decimal> PackedAddress { get; set; }
        public virtual System.Nullable<int> DNAUSN { get; set; }
        public virtual System.Nullable<decimal> TSMacroID { get; set; }
        public virtual System.Nullable<int> ConnectSSP { get; set; }
        public virtual int QtyALPerCard { get; set; }
        public virtual int FirmwareVerMin { get; set; }
        public virtual int FirmwareVerMaj { get; set; }
        public virtual string MacAddress { get; set; }
        public virtual int LargeCardBytes { get; set; }
        public virtual int FloorOffset { get; set; }
        public virtual int FloorFlags { get; set; }
        public virtual int SrvcType { get; set; }
        public virtual System.Guid UniqueKey { get; set; }
        public virtual int ProductID { get; set; }
        public virtual int SerialNumber { get; set; }
        public virtual int ForceLPidentity { get; set; }
        public virtual int DipSwitch { get; set; }
        public virtual int EscortTimeout { get; set; }
        public virtual int MulticardTimeout { get; set; }
        public virtual bool RetLowestEscort { get; set; }
        public virtual int ElSrvcType { get; set; }
        public virtual int AperioTLS { get; set; }
        public virtual IList<Subcontroller> Subcontrollers { get; set; }
        public virtual IList<Door> Doors { get; set; }
        public virtual IList<MPG> MPGs { get; set; }
        public virtual IList<Floor> Floors { get; set; }
        public virtual TimeScheduleSet TimeSchedulesSet { get; set; }
        public virtual IList<Trigger> Triggers { get; set; }
        /// <summary>
        /// CardFormats holds ControllerCard link rows rather than CardFormat objects; each link
        /// carries its own CardFormat reference.
        /// </summary>
        public virtual IList<ControllerCard> CardFormats { get; set; }
        public virtual SiteDriver SiteRecord { get; set; }
        public virtual Channel ChannelRecord { get; set; }
        public virtual IList<InputPoint> InputPoints { get; set; }
        public virtual IList<Reader> Readers { get; set; }
        public virtual IList<OutputPoint> OutputPoints { get; set; }
        public virtual IList<AccessArea> AccessAreas { get; set; }
        public virtual IList<AccessLevelGroup> AccessLevelGroups { get; set; }
        public virtual IList<AccessLevelDescription> AccessLevelDescriptions { get; set; }
        public virtual IList<MacroDescription> MacroDescriptions { get; set; }
        public virtual IList<FloorGroup> FloorGroups { get; set; }


        /// <summary>
        /// Compares only Site and Controller1. Everything else, including the child lists, is
        /// ignored, and null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            Controller t = obj as Controller;
            if (t == null)
                return false;
            if (!object.Equals(this.Site, t.Site))
                return false;
            if (!object.Equals(this.Controller1, t.Controller1))
                return false;
        
            return true;
        }

        

        public override int GetHashCode()
        {
            // Site 1 and Controller1 5 give (13*7+1)*7+5 = 92*7+5 = 649.
            int hash = 13;
            hash = (hash * 7) + this.Site.GetHashCode();
            hash = (hash * 7) + this.Controller1.GetHashCode();
            return hash;
        }
    }
}
