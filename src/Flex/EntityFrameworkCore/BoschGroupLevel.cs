namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// BoschGroupLevelFromDatabase class, for BoschGroupLevel
    ///</summary>
    public class BoschGroupLevel
    {
        public BoschGroupLevel()
		{
		}

		#region Prototypal Properties

        public virtual int GroupID { get; set; }

        public virtual string GroupName { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
    }
}
