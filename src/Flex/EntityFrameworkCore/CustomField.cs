/*
 * Holds up to fifty free-text values for one user, in slots CustomField0 through CustomField49,
 * plus an optional tenant. The class declares no equality, so two instances compare by reference
 * even when every slot matches. It also has no reference to another type, so any tie to a user
 * goes through the UserID value alone.
 */
namespace Flex.EntityFrameworkCore
{
    public class CustomField
    {
        /// <summary>
        /// The constructor sets nothing, so every slot and TenantID begin null; null marks a slot
        /// that was never assigned.
        /// </summary>
        public CustomField()
        {

        }

        /// <summary>
        /// UserID is a non-nullable int, so a new instance starts at 0 until it is assigned.
        /// </summary>
        public virtual int UserID { get; set; }
        /// <summary>
        /// Unlike UserID, TenantID may be null.
        /// </summary>
        public virtual System.Nullable<int> TenantID { get; set; }
        /// <summary>
        /// Slots are numbered from 0, so the fiftieth slot is CustomField49. There is no indexer,
        /// so code that reaches a slot by number has to name the property, for example through a
        /// switch or reflection.
        /// </summary>
        public virtual string CustomField0 { get; set; }
        public virtual string CustomField1 { get; set; }
        public virtual string CustomField2 { get; set; }
        public virtual string CustomField3 { get; set; }
        public virtual string CustomField4 { get; set; }
        public virtual string CustomField5 { get; set; }
        public virtual string CustomField6 { get; set; }
        public virtual string CustomField7 { get; set; }
        public virtual string CustomField8 { get; set; }
        public virtual string CustomField9 { get; set; }
        public virtual string CustomField10 { get; set; }
        public virtual string CustomField11 { get; set; }
        public virtual string CustomField12 { get; set; }
        public virtual string CustomField13 { get; set; }
        public virtual string CustomField14 { get; set; }
        public virtual string CustomField15 { get; set; }
        public virtual string CustomField16 { get; set; }
        public virtual string CustomField17 { get; set; }
        public virtual string CustomField18 { get; set; }
        public virtual string CustomField19 { get; set; }
        public virtual string CustomField20 { get; set; }
        public virtual string CustomField21 { get; set; }
        public virtual string CustomField22 { get; set; }
        public virtual string CustomField23 { get; set; }
        public virtual string CustomField24 { get; set; }
        public virtual string CustomField25 { get; set; }
        public virtual string CustomField26 { get; set; }
        public virtual string CustomField27 { get; set; }
        public virtual string CustomField28 { get; set; }
        public virtual string CustomField29 { get; set; }
        public virtual string CustomField30 { get; set; }
        public virtual string CustomField31 { get; set; }
        public virtual string CustomField32 { get; set; }
        public virtual string CustomField33 { get; set; }
        public virtual string CustomField34 { get; set; }
        public virtual string CustomField35 { get; set; }
        public virtual string CustomField36 { get; set; }
        public virtual string CustomField37 { get; set; }
        public virtual string CustomField38 { get; set; }
        public virtual string CustomField39 { get; set; }
        public virtual string CustomField40 { get; set; }
        public virtual string CustomField41 { get; set; }
        public virtual string CustomField42 { get; set; }
        public virtual string CustomField43 { get; set; }
        public virtual string CustomField44 { get; set; }
        public virtual string CustomField45 { get; set; }
        public virtual string CustomField46 { get; set; }
        public virtual string CustomField47 { get; set; }
        public virtual string CustomField48 { get; set; }
        public virtual string CustomField49 { get; set; }
    }
}
