/*
 * Describes one output point addressed by Site, Controller, Subcontroller and PointNumber. It
 * holds mode, pulse rate, alarm and display text, flags, masks and communication state, with
 * navigations to its door, controller, subcontroller and MPG detail. Equality and hashing use only
 * those four address fields.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public partial class OutputPoint
    {
        /// <summary>
        /// Only DoorID and the nullable Priority, Camera, Flags, HostMacro and RightsMask get 0.
        /// CurrState, Locked, NotCommunicating, ThreatManager, PackedAddress, DNAUSN and TSMacroID
        /// start null.
        /// </summary>
        public OutputPoint()
        {
            DoorID = 0;
            Priority = 0;
            Camera = 0;
            Flags = 0;
            HostMacro = 0;
            RightsMask = 0;
        }

        public virtual int Site { get; set; }
        public virtual int Controller { get; set; }
        public virtual int Subcontroller { get; set; }
        public virtual int PointNumber { get; set; }
        public virtual int PointType { get; set; }
        public virtual string Description { get; set; }
        public virtual int DistributionMask { get; set; }
        public virtual int Mode { get; set; }
        public virtual int DoorID { get; set; }
        public virtual int PulseRate { get; set; }
        public virtual string HomePage { get; set; }
        public virtual string AlarmText { get; set; }
        public virtual int? Priority { get; set; }
        public virtual bool? Locked { get; set; }
        public virtual int? Camera { get; set; }
        public virtual int? Flags { get; set; }
        public virtual int? HostMacro { get; set; }
        public virtual int? CurrState { get; set; }
        public virtual int? RightsMask { get; set; }
        public virtual bool? NotCommunicating { get; set; }
        public virtual int? ThreatManager { get; set; }

        /// <summary>
        /// API:Floor
        /// </summary>
        public virtual decimal? PackedAddress { get; set; }

        /// <summary>
        /// API:Outputnode - Not make a sense since we do not have this field in any table.
        /// </summary>
        public virtual int? DNAUSN { get; set; }

        public virtual decimal? TSMacroID { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual string Notes { get; set; }

        public virtual Door Door { get; set; }
        public virtual Controller ControllerRecord { get; set; }
        public virtual Subcontroller SubcontrollerRecord { get; set; }
        public virtual MPGDetail MPGDetail { get; set; }

        /// <summary>
        /// A null or non-OutputPoint argument returns false. PointType is not part of the key, so
        /// two records at the same address that differ only in PointType are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is OutputPoint compareTo))
            {
                return false;
            }
            if (!Equals(Site, compareTo.Site))
                return false;
            if (!Equals(Controller, compareTo.Controller))
                return false;
            if (!Equals(Subcontroller, compareTo.Subcontroller))
                return false;
            if (!Equals(PointNumber, compareTo.PointNumber))
                return false;

            return true;
        }

        /// <summary>
        /// Site 1, Controller 2, Subcontroller 0 and PointNumber 3 give (((91+1)*7+2)*7+0)*7+3 =
        /// 31657. In C#'s default unchecked context, large values wrap around instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            return (((13 * 7 + Site.GetHashCode()) * 7 + Controller.GetHashCode()) * 7 + Subcontroller.GetHashCode()) * 7 + PointNumber.GetHashCode();
        }
    }
}
