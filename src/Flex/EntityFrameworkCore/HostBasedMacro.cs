/*
 * Stores one macro row: an object type, number and parameter, an action type with four numeric and
 * four text parameters, up to four event triggers, and an optional time schedule.
 */
using System;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    public class HostBasedMacro
    {
        public HostBasedMacro()
        {
            // Every nullable number except TimeSchedule starts at 0 rather than null, so a new
            // macro reads 0 for unset triggers and parameters; TimeSchedule and the text fields
            // stay null.
            this.HostMacroID = 0;
            this.PackedAddress = 0;
            this.ObjectType = 0;
            this.ObjectNumber = 0;
            this.ObjectParameter = 0;
            this.ActionType = 0;
            this.EventTrigger1 = 0;
            this.EventTrigger2 = 0;
            this.EventTrigger3 = 0;
            this.EventTrigger4 = 0;
            this.ActionParm1 = 0;
            this.ActionParm2 = 0;
            this.ActionParm3 = 0;
            this.ActionParm4 = 0;
        }


        public virtual int HostMacroID { get; set; }



        /// <summary>
        /// PackedAddress is int? here while FlexV2Transaction declares it decimal?, so copying a
        /// value between the two needs a conversion.
        /// </summary>
        public virtual int? PackedAddress { get; set; }



        public virtual string Description { get; set; }



        public virtual int? ObjectType { get; set; }



        public virtual int? ObjectNumber { get; set; }



        public virtual int? ObjectParameter { get; set; }



        public virtual int? ActionType { get; set; }



        public virtual string ParameterData { get; set; }



        public virtual string ParameterData2 { get; set; }



        public virtual string ParameterData3 { get; set; }



        public virtual string ParameterData4 { get; set; }



        public virtual int? EventTrigger1 { get; set; }



        public virtual int? EventTrigger2 { get; set; }



        public virtual int? EventTrigger3 { get; set; }



        public virtual int? EventTrigger4 { get; set; }



        public virtual int? ActionParm1 { get; set; }



        public virtual int? ActionParm2 { get; set; }



        public virtual int? ActionParm3 { get; set; }



        public virtual int? ActionParm4 { get; set; }



        public virtual int? TimeSchedule { get; set; }



        public virtual Guid UniqueKey { get; set; }
    }
}
