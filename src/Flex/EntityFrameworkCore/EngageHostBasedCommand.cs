/*
 * Holds one command entry tied to a site and a door, by DoorID and by DoorReference, with MacroID
 * and MacroActionID numbers and an EngageCommand code plus parameter, both of which the
 * constructor sets to 0.
 */
namespace Flex.EntityFrameworkCore
{
    public class EngageHostBasedCommand
    {
        public virtual int UniqueKey { get; set; }
        public virtual int Site { get; set; }
        public virtual int DoorID { get; set; }
        public virtual string? DoorReference { get; set; }
        public virtual int MacroID { get; set; }
        public virtual int MacroActionID { get; set; }
        public virtual int EngageCommand { get; set; }
        public virtual int EngageCommandParam { get; set; }
        public EngageHostBasedCommand()
        {
            EngageCommand = 0;
            EngageCommandParam = 0;
        }
    }
}
