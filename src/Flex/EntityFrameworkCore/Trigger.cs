/*
 * Holds one trigger row on a site and SSP with command, procedure, source, transaction type, code
 * map and time zone values, four TriggerVariable and Arg pairs, and a Controller navigation.
 * Identity is the triple Site, SSP and TriggerNumber.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class Trigger
    {
        public Trigger()
        {
            // TriggerNumber, the int PackedAddress and HostMacro start at 0; PackedAddress1 is a
            // separate decimal and stays null.
            TriggerNumber = 0;
            PackedAddress = 0;
            HostMacro = 0;
        }

        public virtual int Site { get; set; }
        public virtual int SSP { get; set; }
        public virtual int TriggerNumber { get; set; }
        public virtual string Description { get; set; }
        public virtual int? Command { get; set; }
        public virtual int? ProcedureNo { get; set; }
        public virtual int? SourceType { get; set; }
        public virtual int? SourceNumber { get; set; }
        public virtual int? TransactionType { get; set; }
        public virtual int? CodeMap { get; set; }
        /// <summary>
        /// CodeMap is an int and CodeMap2 a long, so the second holds 64 bits against the first
        /// one's 32.
        /// </summary>
        public virtual long? CodeMap2 { get; set; }
        public virtual int? TimeZone { get; set; }
        public virtual int? TriggerVariable1 { get; set; }
        public virtual int? Arg1 { get; set; }
        public virtual int? TriggerVariable2 { get; set; }
        public virtual int? Arg2 { get; set; }
        public virtual int? TriggerVariable3 { get; set; }
        public virtual int? Arg3 { get; set; }
        public virtual int? TriggerVariable4 { get; set; }
        public virtual int? Arg4 { get; set; }
        public virtual int? PackedAddress { get; set; }
        public virtual int? HostMacro { get; set; }
        public virtual int? DistributionMask { get; set; }
        public virtual decimal? PackedAddress1 { get; set; }
        public virtual int? DRARAVANAutoType { get; set; }
        public virtual int? DNAUSN { get; set; }
        public virtual string Notes { get; set; }
        public virtual Guid UniqueKey { get; set; }

        /// <summary>
        /// Nothing here checks that the Controller navigation matches Site and SSP.
        /// </summary>
        public virtual Controller Controller { get; set; }

        public override bool Equals(object obj)
        {
            var c = obj as Trigger;
            if (c == null)
            {
                return false;
            }
            if (!object.Equals(this.Site, c.Site)) { return false; }
            if (!object.Equals(this.SSP, c.SSP)) { return false; }
            if (!object.Equals(this.TriggerNumber, c.TriggerNumber)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash is ((91 + Site) * 7 + SSP) * 7 + TriggerNumber; site 1, SSP 1 and trigger 5
            // give (644 + 1) * 7 + 5 = 4520.
            var iRslt = 13 * 7;
            iRslt = (iRslt + this.Site.GetHashCode()) * 7;
            iRslt = (iRslt + this.SSP.GetHashCode()) * 7;
            iRslt = iRslt + this.TriggerNumber.GetHashCode();

            return iRslt;
        }
    }
}
