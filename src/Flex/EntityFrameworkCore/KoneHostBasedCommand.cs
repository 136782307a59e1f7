/*
 * Property bag that ties a group and floor to a macro action, a command code with its parameter,
 * and a packed address. There is no Equals override, so instances compare by reference.
 */
#nullable disable

namespace Flex.EntityFrameworkCore
{
    public partial class KoneHostBasedCommand
    {
        public virtual int UniqueKey { get; set; }
        public virtual int GroupNo { get; set; }
        public virtual int FloorNo { get; set; }
        public virtual int MacroID { get; set; }
        public virtual int MacroActionID { get; set; }
        public virtual int KoneCommand { get; set; }
        public virtual int KoneCommandParam { get; set; }
        public virtual int PackedAddress { get; set; }
    }
}
