/*
 * Describes one MPG record: site, controller, schedule, reader modes, masks and identifiers, with
 * navigation to its controller and two child collections. The constructor sets several nullable
 * numbers to 0, so a new record reads 0 rather than null for them. There is no Equals override, so
 * instances compare by reference.
 */
using System;
using System.Collections.Generic;

#nullable disable

namespace Flex.EntityFrameworkCore
{
    public partial class MPG
    {
        public MPG()
        {
            MPGNumber = 0;
            TimeSchedule = 0;
            ArmedRdrMode = 0;
            DisarmedRdrMode = 0;
            MacroID = 0;
            CurrState = 0;
            RightsMask = 0;
            HostMacro = 0;
            // Both lists start empty rather than null, so callers can Add details to a new MPG
            // before it is saved without a null check.
            MPGDetails = new List<MPGDetail>();
            MpgPointDetails = new List<MpgPointDetail>();
        }

        public virtual int MPGID { get; set; }
        public virtual int? Site { get; set; }
        public virtual int? Controller { get; set; }
        public virtual int? MPGNumber { get; set; }
        public virtual string Description { get; set; }
        public virtual int? TimeSchedule { get; set; }
        public virtual int? ArmedRdrMode { get; set; }
        public virtual int? DisarmedRdrMode { get; set; }
        public virtual int? MacroID { get; set; }
        public virtual int? CurrState { get; set; }
        public virtual int? RightsMask { get; set; }
        public virtual int? HostMacro { get; set; }
        /// <summary>
        /// The constructor sets none of Site, Controller, ThreatManager, DistributionMask,
        /// PackedAddress, DNAUSN or TSMacroID, so these stay null until assigned.
        /// </summary>
        public virtual int? ThreatManager { get; set; }
        public virtual int? DistributionMask { get; set; }
        public virtual decimal? PackedAddress { get; set; }
        public virtual int? DNAUSN { get; set; }
        public virtual decimal? TSMacroID { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual bool IsSecuredArea { get; set; }

        public virtual Controller ControllerRecord { get; set; }

        public virtual IList<MPGDetail> MPGDetails { get; set; }

        public virtual IList<MpgPointDetail> MpgPointDetails { get; set; }
    }
}
