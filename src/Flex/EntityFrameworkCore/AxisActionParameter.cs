/*
 * Holds one name/value string pair plus a nullable Action Guid, keyed by its own UniqueKey; the
 * constructor sets nothing, so both strings and Action start null.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AxisActionParameterFromDatabase class, for AxisActionParameter
    ///</summary>
    public class AxisActionParameter
    {
        public AxisActionParameter()
		{
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual System.Guid? Action { get; set; }

        public virtual string Name { get; set; }

        public virtual string Value { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
    }
}
