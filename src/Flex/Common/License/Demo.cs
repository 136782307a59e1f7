/*
 * Holds demo-license state: a duration plus expiry and last-check dates, which carry the same
 * date-format attribute as Config.
 */
using Flex.Xml;

namespace Flex.Common.License
{
	public class Demo
	{

		public virtual int Duration  {
			get;

			set;
		}

		[Flex.Xml.XmlFormat("ToString", "M/d/yyyy", "M/d/yy", "M/d/yyyy H:m:s", "M/d/yy H:m:s", "d/M/yy", "d/M/yyyy", "d/M/yy H:m:s", "d/M/yyyy H:m:s")]
		public virtual DateTime Expires  {
			get;

			set;
		}

		[Flex.Xml.XmlFormat("ToString", "M/d/yyyy", "M/d/yy", "M/d/yyyy H:m:s", "M/d/yy H:m:s", "d/M/yy", "d/M/yyyy", "d/M/yy H:m:s", "d/M/yyyy H:m:s")]
		public virtual DateTime LastCheck {
			get;
			set;
		}

		/// <summary>
		/// After reset, Expires and LastCheck both hold the current local time and Duration is
		/// zero.
		/// </summary>
		internal virtual void Reset()
		{
			Duration = 0;
			Expires = DateTime.Now;
			LastCheck = DateTime.Now;
		}
	}
}
