using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents an InputPoint record.
    /// </summary>
    public class InputPoint
    {
        /// <summary>
        /// Every nullable column here is set to 0 rather than left null, so a new record saves
        /// zeros, not NULLs. Key columns, strings and the remaining nullable columns keep their CLR
        /// defaults.
        /// </summary>
        public InputPoint()
        {
            this.DoorID = 0;
            this.Priority = 0;
            this.BumpNow = false;
            this.Camera = 0;
            this.Flags = 0;
            this.HostMacro = 0;
            this.CurrState = 0;
            this.RightsMask = 0;
            this.OutOfService = false;
            this.MonitorPoint = 0;
    }

        /// <summary>
        /// Database column Site in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int Site { get; set; }

        /// <summary>
        /// Database column Controller in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int Controller { get; set; }

        /// <summary>
        /// Database column Subcontroller in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int Subcontroller { get; set; }

        /// <summary>
        /// Database column PointNumber in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int PointNumber { get; set; }

        /// <summary>
        /// Database column PointType in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int PointType { get; set; }

        /// <summary>
        /// Database column Description in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Database column DistributionMask in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int DistributionMask { get; set; }

        /// <summary>
        /// Database column Type in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int? Type { get; set; }

        /// <summary>
        /// Database column Sensitivity in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int Sensitivity { get; set; }

        /// <summary>
        /// Database column HoldTime in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int HoldTime { get; set; }

        /// <summary>
        /// Database column DoorID in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int DoorID { get; set; }

        /// <summary>
        /// Database column LogSpec in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int LogSpec { get; set; }

        /// <summary>
        /// Database column LatchingMode in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int? LatchingMode { get; set; }

        /// <summary>
        /// Database column EntryDelay in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int EntryDelay { get; set; }

        /// <summary>
        /// Database column ExitDelay in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int ExitDelay { get; set; }

        /// <summary>
        /// Database column HomePage in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual string HomePage { get; set; }

        /// <summary>
        /// Database column AlarmText in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual string AlarmText { get; set; }

        /// <summary>
        /// Database column Priority in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int? Priority { get; set; }

        /// <summary>
        /// Database column BumpNow in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual bool BumpNow { get; set; }

        /// <summary>
        /// Database column Camera in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int? Camera { get; set; }

        /// <summary>
        /// Database column Flags in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int? Flags { get; set; }

        /// <summary>
        /// Database column HostMacro in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int? HostMacro { get; set; }

        /// <summary>
        /// Database column CurrState in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int? CurrState { get; set; }

        /// <summary>
        /// Database column RightsMask in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int? RightsMask { get; set; }

        /// <summary>
        /// Database column NotCommunicating in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual bool? NotCommunicating { get; set; }

        /// <summary>
        /// Database column AlarmMedia in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual string AlarmMedia { get; set; }

        /// <summary>
        /// Database column ThreatManager in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int? ThreatManager { get; set; }

        /// <summary>
        /// Database column PackedAddress in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual decimal? PackedAddress { get; set; }

        /// <summary>
        /// Database column DNAUSN in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int? DNAUSN { get; set; }

        /// <summary>
        /// Database column TSMacroID in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual decimal? TSMacroID { get; set; }

        /// <summary>
        /// Database column OutOfService in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual bool OutOfService { get; set; }

        /// <summary>
        /// Database column OutOfServiceUntil in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual DateTime? OutOfServiceUntil { get; set; }

        /// <summary>
        /// Database column MonitorPoint in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual int MonitorPoint { get; set; }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual Guid UniqueKey { get; set; }

        /// <summary>
        /// Database column Notes in table cpodbo.Flex_InputPoints
        /// </summary>
        public virtual string Notes { get; set; }

        /// <summary>
        /// These navigation properties take no part in Equals or GetHashCode, so loading or
        /// swapping a related record never changes identity.
        /// </summary>
        public virtual Door Door { get; set; }
        public virtual Controller ControllerRecord { get; set; }
        public virtual Subcontroller SubcontrollerRecord { get; set; }
        public virtual MPGDetail MPGDetail { get; set; }

        /// <summary>
        /// Two points are equal when Site, Controller, Subcontroller and PointNumber all match.
        /// Other columns, such as Description or CurrState, are ignored. Changing a key column on a
        /// record already held in a hash set or dictionary makes it unreachable there.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The "as" cast yields null for a different type or a null argument, and both return
            // false.
            InputPoint p = obj as InputPoint;
            if (p == null)
            {
                return false;
            }
            // Compare keys
            if (this.Site.Equals(p.Site) == false)
            {
                return false;
            }
            if (this.Controller.Equals(p.Controller) == false)
            {
                return false;
            }
            if (this.Subcontroller.Equals(p.Subcontroller) == false)
            {
                return false;
            }
            if (this.PointNumber.Equals(p.PointNumber) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The hash uses the same four key columns as Equals, which keeps equal records at equal
        /// hashes.
        /// </summary>
        public override int GetHashCode()
        {
            // For example, Site=1, Controller=2, Subcontroller=0 and PointNumber=5 give 13*7+1=92,
            // then 92*7+2=646, then 646*7+0=4522, then 4522*7+5=31659. Large keys wrap around
            // silently in the default unchecked context.
            int hash = 13;
            hash = hash * 7 + this.Site.GetHashCode();
            hash = hash * 7 + this.Controller.GetHashCode();
            hash = hash * 7 + this.Subcontroller.GetHashCode();
            hash = hash * 7 + this.PointNumber.GetHashCode();
            return hash;
        }

    }
}
