/*
 * Holds a token and a data string for a controller given by a nullable Guid; unlike most Axis
 * classes here, its UniqueKey is an int, not a Guid.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AxisStatusFromDatabase class, for AxisStatus
    ///</summary>
    public class AxisStatus
    {
        public AxisStatus()
		{
		}

		#region Prototypal Properties

        public virtual int UniqueKey { get; set; }

        public virtual string Token { get; set; }

        public virtual System.Guid? Controller { get; set; }

        public virtual string Data { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
    }
}
