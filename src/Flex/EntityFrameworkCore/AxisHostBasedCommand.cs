/*
 * Records a command for a controller and an optional door, both given as nullable Guids. The
 * command is tied to a macro and macro action number and has an int command and parameter.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AxisHostBasedCommandFromDatabase class, for AxisHostBasedCommand
    ///</summary>
    public class AxisHostBasedCommand
    {
        public AxisHostBasedCommand()
		{
			// Only AxisCommandParam is set explicitly; the other ints default to 0 anyway.
			this.AxisCommandParam = 0;
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual System.Guid? Controller { get; set; }

        public virtual System.Guid? Door { get; set; }

        public virtual int MacroID { get; set; }

        public virtual int MacroActionID { get; set; }

        public virtual int AxisCommand { get; set; }

        public virtual int AxisCommandParam { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
    }
}
