/*
 * Holds the header of a macro: link and id, site and SSP, description, author, creation and
 * modification times, masks, addresses, notes and a unique key, with navigation to a Controller.
 * The constructor sets MacroLink and three nullable numbers to 0. HostMacro, PackedAddress1,
 * DRARAVANAutoType and DNAUSN stay null. There is no Equals override, so instances compare by
 * reference.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public partial class MacroDescription
    {
        public MacroDescription()
        {
            MacroLink = 0;
            RightsMask = 0;
            PackedAddress = 0;
            DistributionMask = 0;
        }

        public virtual int MacroLink { get; set; }
        public virtual int MacroID { get; set; }
        public virtual int Site { get; set; }
        public virtual int SSP { get; set; }
        public virtual string Description { get; set; }
        public virtual string Author { get; set; }
        public virtual DateTime? CreationDate { get; set; }
        public virtual DateTime? ModifiedDate { get; set; }
        public virtual int? RightsMask { get; set; }
        public virtual int? PackedAddress { get; set; }
        public virtual int? HostMacro { get; set; }
        public virtual int? DistributionMask { get; set; }
        public virtual decimal? PackedAddress1 { get; set; }
        public virtual int? DRARAVANAutoType { get; set; }
        public virtual int? DNAUSN { get; set; }
        public virtual string Notes { get; set; }
        public virtual Guid UniqueKey { get; set; }

        public virtual Controller Controller { get; set; }
    }
}
