namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// BoschAreaLevelFromDatabase class, for BoschAreaLevel
    ///</summary>
    public class BoschAreaLevel
    {
        public BoschAreaLevel()
		{
		}

		#region Prototypal Properties

        public virtual int ID { get; set; }

        public virtual int Site { get; set; }

        public virtual int Panel { get; set; }

        public virtual int Area { get; set; }

        public virtual int AuthorityLevel { get; set; }

        public virtual int GroupID { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
    }
}
