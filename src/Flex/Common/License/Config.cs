/*
 * Holds license settings: an online-update switch and a Stored date whose attribute lists
 * month-first and day-first formats for Flex.Xml.
 */
using Flex.Xml;

namespace Flex.Common.License
{
	public class Config
	{

		public virtual bool OnlineUpdate  {
			get;
			set;
		}

		[Flex.Xml.XmlFormat("ToString", "M/d/yyyy", "M/d/yy", "M/d/yyyy H:m:s", "M/d/yy H:m:s", "d/M/yy", "d/M/yyyy", "d/M/yy H:m:s", "d/M/yyyy H:m:s")]
	    public DateTime Stored {
			get;
			set;
		}

		/// <summary>
		/// Reset clears only OnlineUpdate and leaves Stored as it is.
		/// </summary>
		internal virtual void Reset()
		{
			OnlineUpdate = false;
		}
	}
}
