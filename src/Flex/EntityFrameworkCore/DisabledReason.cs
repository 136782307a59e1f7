/*
 * Holds one disabled-reason entry with a short ID and a description, and stamps both dates with
 * local time when it is constructed.
 */
namespace Flex.EntityFrameworkCore
{
    public class DisabledReason
    {
        public DisabledReason()
        {
            // The two DateTime.Now reads are separate calls, so LastChangeDate can be a few ticks
            // later than CreateDate.
            this.CreateDate = System.DateTime.Now;
            this.LastChangeDate = System.DateTime.Now;
            this.SystemType = 0;
        }

        public virtual short ID { get; set; }
        public virtual string Description { get; set; }
        public virtual int SystemType { get; set; }
        public virtual System.DateTime CreateDate { get; set; }
        public virtual System.DateTime LastChangeDate { get; set; }
    }
}
