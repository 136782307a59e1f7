/*
 * Stores one name/value string setting, keyed by a Guid, with a nullable Point Guid; AxisDoor and
 * AxisIoInfo each keep lists of these objects.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// ConfigurationFromDatabase class, for Configuration
    ///</summary>
    public class AxisConfig
    {
        public AxisConfig()
		{
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual System.Guid? Point { get; set; }

        public virtual string Name { get; set; }

        public virtual string Value { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
    }
}
