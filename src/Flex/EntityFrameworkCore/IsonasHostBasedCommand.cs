namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents an IsonasHostBasedCommand record.
    /// </summary>
    public class IsonasHostBasedCommand
    {
        /// <summary>
        /// Only the command and its parameter get explicit defaults. Site, DoorID, MacroID and
        /// MacroActionID keep 0 from the CLR default.
        /// </summary>
        public IsonasHostBasedCommand()
        {
            // With no Equals override, instances compare by reference, not by UniqueKey.
            this.IsonasCommand = 0;
            this.IsonasCommandParam = 0;
        }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.IsonasHostBasedCommands
        /// </summary>
        public virtual int UniqueKey { get; set; }

        /// <summary>
        /// Database column Site in table cpodbo.IsonasHostBasedCommands
        /// </summary>
        public virtual int Site { get; set; }

        /// <summary>
        /// Database column DoorID in table cpodbo.IsonasHostBasedCommands
        /// </summary>
        public virtual int DoorID { get; set; }

        /// <summary>
        /// Database column MacroID in table cpodbo.IsonasHostBasedCommands
        /// </summary>
        public virtual int MacroID { get; set; }

        /// <summary>
        /// Database column MacroActionID in table cpodbo.IsonasHostBasedCommands
        /// </summary>
        public virtual int MacroActionID { get; set; }

        /// <summary>
        /// Database column IsonasCommand in table cpodbo.IsonasHostBasedCommands
        /// </summary>
        public virtual int IsonasCommand { get; set; }

        /// <summary>
        /// Database column IsonasCommandParam in table cpodbo.IsonasHostBasedCommands
        /// </summary>
        public virtual int IsonasCommandParam { get; set; }

    }
}
