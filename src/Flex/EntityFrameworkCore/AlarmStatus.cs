/*
 * Maps an int status to a description, with AlarmStatus1 starting at 1.
 */
namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AlarmStatusFromDatabase class, for AlarmStatus
    ///</summary>
    public class AlarmStatus
    {
        public AlarmStatus()
		{
			this.AlarmStatus1 = 1;
		}

		#region Prototypal Properties

        /// <summary>
        /// C# forbids a member with the same name as its enclosing type, so this property cannot be
        /// named AlarmStatus.
        /// </summary>
        public virtual int AlarmStatus1 { get; set; }

        public virtual string Description { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
    }
}
