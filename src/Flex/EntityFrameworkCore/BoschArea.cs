/*
 * Describes one area on a panel, with display text, alarm settings and create and change dates.
 * The triple Site, ID and PanelId identifies it for equality and hashing. Name, the settings and
 * the dates play no part in equality, so two objects for the same area compare equal even when
 * their other fields differ.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// BoschAreaFromDatabase class, for BoschArea
    ///</summary>
    public class BoschArea
    {
        /// <summary>
        /// Site starts at 1, not 0, while the alarm and display settings start at 0.
        /// </summary>
        public BoschArea()
		{
			this.Site = 1;
             this.SecLevel = 0;
             this.Priority = 0;
             this.HostMacro = 0;
             this.Camera = 0;
             this.ExcludeFromAlarm = 0;
             this.NoLoadHomePage = 0;
		}

		#region Prototypal Properties

        public virtual int Site { get; set; }

        public virtual int ID { get; set; }

        public virtual int PanelId { get; set; }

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

        /// <summary>
        /// Both dates are non-nullable and are not set here, so they hold DateTime.MinValue until
        /// assigned.
        /// </summary>
        public virtual DateTime CreateDate { get; set; }

        public virtual DateTime LastChangeDate { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
		#region Equals Method
		/// <summary>
		/// Returns false for null or a non-BoschArea object before comparing any field.
		/// </summary>
		public override bool Equals(object obj)
        {
            BoschArea equalTest = obj as BoschArea;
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
            if (false == object.Equals(this.PanelId, equalTest.PanelId))
            {
                return false;
            }

            return true;
        }
		#endregion
		#region GetHashCode Method
		/// <summary>
		/// For example, site 1, ID 4 and panel 2 give ((13*7+1)*7+4)*7+2 = 4538.
		/// </summary>
		public override int GetHashCode()
        {
            int hashCode = 13;
            hashCode = (hashCode * 7) + Site.GetHashCode();
            hashCode = (hashCode * 7) + ID.GetHashCode();
            hashCode = (hashCode * 7) + PanelId.GetHashCode();
            return hashCode;
        }
		#endregion
    }
}
