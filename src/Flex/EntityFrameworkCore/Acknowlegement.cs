/*
 * Pairs an int index with its text, with AcknowlegementIndex starting at 0 and the text at null.
 * There is no equality override, so two objects compare by reference.
 */
namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AcknowlegementFromDatabase class, for Acknowlegement
    ///</summary>
    public class Acknowlegement
    {
        public Acknowlegement()
		{
			this.AcknowlegementIndex = 0;
		}

		#region Prototypal Properties

        public virtual int AcknowlegementIndex { get; set; }

        public virtual string AcknowlegementText { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
    }
}
