namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// BoschHostBasedCommandFromDatabase class, for BoschHostBasedCommand
    ///</summary>
    public class BoschHostBasedCommand
    {
        public BoschHostBasedCommand()
		{
		}

		#region Prototypal Properties

        public virtual int UniqueKey { get; set; }

        public virtual int Site { get; set; }

        public virtual int PanelID { get; set; }

        public virtual int MacroID { get; set; }

        public virtual int MacroActionID { get; set; }

        public virtual int BoschCommand { get; set; }

        public virtual int BoschCommandParam { get; set; }

        public virtual int PackedAddress { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
    }
}
