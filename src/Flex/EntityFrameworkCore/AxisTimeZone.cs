/*
 * Pairs a Value string with a Description; neither has a default, and the class has no numeric or
 * Guid key.
 */
namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AxisTimeZoneFromDatabase class, for AxisTimeZone
    ///</summary>
    public class AxisTimeZone
    {
        public AxisTimeZone()
		{
		}

		#region Prototypal Properties

        public virtual string Value { get; set; }

        public virtual string Description { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
    }
}
