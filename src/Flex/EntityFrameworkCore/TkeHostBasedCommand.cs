/*
 * Holds one command row with group, floor, macro, action, command, parameter and packed address
 * values, all plain ints.
 */
namespace Flex.EntityFrameworkCore
{
    public class TkeHostBasedCommand
    {
        public TkeHostBasedCommand()
        {
        }

        public virtual int UniqueKey { get; set; }
        public virtual int GroupNo { get; set; }
        public virtual int FloorNo { get; set; }
        public virtual int MacroID { get; set; }
        public virtual int MacroActionID { get; set; }
        public virtual int TkeCommand { get; set; }
        public virtual int TkeCommandParam { get; set; }
        public virtual int PackedAddress { get; set; }
    }
}
