/*
 * Describes one card reader addressed by Site, Controller, Subcontroller and ReaderNumber. It
 * holds card format, keypad and LED settings, display and alarm text, flags, masks, OSDP flags and
 * a master/slave value, with navigations to its door, controller and subcontroller. Equality and
 * hashing use only those four address fields.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public partial class Reader
    {
        public Reader()
        {
            // CardFormat, KeypadData, LEDDriveMode, NotCommunicating, PackedAddress and DNAUSN are
            // not set here, so they start null.
            DoorID = 0;
            Priority = 0;
            RdrType = 0;
            Camera = 0;
            Flags = 0;
            HostMacro = 0;
            CurrState = 0;
            RightsMask = 0;
            // OSDPFlags starts at 1, the only nonzero default this constructor sets.
            OSDPFlags = 1; 
            MasterSlave = 0;
            DeviceID = 0;
        }

        public virtual int Site { get; set; }
        public virtual int Controller { get; set; }
        public virtual int Subcontroller { get; set; }
        public virtual int ReaderNumber { get; set; }
        public virtual int PointType { get; set; }
        public virtual string Description { get; set; }
        public virtual int DistributionMask { get; set; }
        public virtual int DoorID { get; set; }
        public virtual int? CardFormat { get; set; }
        public virtual int? KeypadData { get; set; }
        public virtual int? LEDDriveMode { get; set; }
        public virtual string HomePage { get; set; }
        public virtual string AlarmText { get; set; }
        public virtual int? Priority { get; set; }
        public virtual int? RdrType { get; set; }
        public virtual int? Camera { get; set; }
        public virtual int? Flags { get; set; }
        public virtual int? HostMacro { get; set; }
        public virtual int? CurrState { get; set; }
        public virtual int? RightsMask { get; set; }
        public virtual bool? NotCommunicating { get; set; }

        /// <summary>
        /// API:Internet Connection
        /// </summary>
        public virtual decimal? PackedAddress { get; set; }

        /// <summary>
        /// API:Reader Node
        /// </summary>
        public virtual int? DNAUSN { get; set; }

        public virtual int OSDPFlags { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual int MasterSlave { get; set; }
        public virtual string Notes { get; set; }
        public virtual int DeviceID { get; set; }

        public virtual Door Door { get; set; }
        public virtual Controller ControllerRecord { get; set; }
        public virtual Subcontroller SubcontrollerRecord { get; set; }

        /// <summary>
        /// A null or non-Reader argument returns false. PointType and DeviceID are not compared, so
        /// two readers at the same address are equal whatever those hold.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Reader compareTo))
            {
                return false;
            }
            if (!Equals(Site, compareTo.Site))
                return false;
            if (!Equals(Controller, compareTo.Controller))
                return false;
            if (!Equals(Subcontroller, compareTo.Subcontroller))
                return false;
            if (!Equals(ReaderNumber, compareTo.ReaderNumber))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Site 1, Controller 2, Subcontroller 1 and ReaderNumber 4 give (((91+1)*7+2)*7+1)*7+4
            // = 31665.
            return (((13 * 7 + Site.GetHashCode()) * 7 + Controller.GetHashCode()) * 7 + Subcontroller.GetHashCode()) * 7 + ReaderNumber.GetHashCode();
        }

    }
}
