/*
 * Describes one panel on a site. It holds display and alarm settings, counts of areas, points,
 * relays, keypads and users, a network address and host name, firmware and option values, an event
 * counter and timestamps. Only Site and ID decide equality and the hash code, so two panel objects
 * count as the same whatever their counts or addresses. BoschArea and BoschOutput add PanelId to
 * Site and ID in their own keys.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// BoschPanelFromDatabase class, for BoschPanel
    ///</summary>
    public class BoschPanel
    {
        /// <summary>
        /// Every non-nullable int starts at 0 except Site at 1 and CommandWaitTime at 5. Nullable
        /// fields, strings and LastOnline start null, and CreateDate and LastChangeDate start at
        /// DateTime.MinValue.
        /// </summary>
        public BoschPanel()
		{
			this.Site = 1;
             this.SecLevel = 0;
             this.Priority = 0;
             this.HostMacro = 0;
             this.Camera = 0;
             this.ExcludeFromAlarm = 0;
             this.NoLoadHomePage = 0;
             this.AreaCount = 0;
             this.PointCount = 0;
             this.RelayCount = 0;
             this.KeypadCount = 0;
             this.UserCount = 0;
             this.LastEventID = 0;
             this.CommandWaitTime = 5;
		}

		#region Prototypal Properties

        public virtual int Site { get; set; }

        public virtual int ID { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        public virtual string HomePage { get; set; }

        public virtual string AlarmText { get; set; }

        public virtual string AlarmMedia { get; set; }

        public virtual int SecLevel { get; set; }

        public virtual int Priority { get; set; }

        public virtual int HostMacro { get; set; }

        public virtual int Camera { get; set; }

        public virtual int ExcludeFromAlarm { get; set; }

        public virtual int NoLoadHomePage { get; set; }

        public virtual int? PanelType { get; set; }

        public virtual int AreaCount { get; set; }

        public virtual int PointCount { get; set; }

        public virtual int RelayCount { get; set; }

        public virtual int KeypadCount { get; set; }

        public virtual int UserCount { get; set; }

        public virtual int? FirmwareVersion { get; set; }

        public virtual int? OptionFlag { get; set; }

        public virtual string IPAddress { get; set; }

        public virtual string HostName { get; set; }

        public virtual int LastEventID { get; set; }

        public virtual DateTime CreateDate { get; set; }

        public virtual DateTime LastChangeDate { get; set; }

        public virtual DateTime? LastOnline { get; set; }

        public virtual int CommandWaitTime { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
		#region Equals Method
		/// <summary>
		/// Compares only Site, then ID; a BoschArea or BoschOutput object never matches.
		/// </summary>
		public override bool Equals(object obj)
        {
            BoschPanel equalTest = obj as BoschPanel;
            if (equalTest == null)
            {
                return false;
            }
            if (false == object.Equals(this.Site, equalTest.Site))
            {
                return false;
            }
            if (false == object.Equals(this.ID, equalTest.ID))
            {
                return false;
            }

            return true;
        }
		#endregion
		#region GetHashCode Method
		/// <summary>
		/// Hashes the same two fields as Equals, so equal panels hash alike; for example, site 1
		/// and ID 3 give (13*7+1)*7+3 = 647.
		/// </summary>
		public override int GetHashCode()
        {
            int hashCode = 13;
            hashCode = (hashCode * 7) + Site.GetHashCode();
            hashCode = (hashCode * 7) + ID.GetHashCode();
            return hashCode;
        }
		#endregion
    }
}
