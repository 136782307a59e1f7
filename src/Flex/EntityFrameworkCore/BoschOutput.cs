/*
 * Describes one output on a panel, with a name, text, alarm and display settings and two dates.
 * Site, ID and PanelId together decide equality and the hash code, and nothing else does. The
 * fields match BoschArea one for one, but the two types never compare equal because Equals
 * requires a BoschOutput.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// BoschOutputFromDatabase class, for BoschOutput
    ///</summary>
    public class BoschOutput
    {
        /// <summary>
        /// Site defaults to 1 and SecLevel through NoLoadHomePage default to 0, while Name and the
        /// other strings stay null.
        /// </summary>
        public BoschOutput()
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

        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// CreateDate and LastChangeDate are never set here and start at DateTime.MinValue.
        /// </summary>
        public virtual DateTime LastChangeDate { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties
		#endregion
		#region Equals Method
		/// <summary>
		/// A mismatch on Site ends the check before ID or PanelId are compared.
		/// </summary>
		public override bool Equals(object obj)
        {
            BoschOutput equalTest = obj as BoschOutput;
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
		/// For example, site 2, output 10 and panel 3 give ((13*7+2)*7+10)*7+3 = 4630. Changing any
		/// of these three fields while the object is in a hash set or is a dictionary key leaves it
		/// in the wrong bucket.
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
