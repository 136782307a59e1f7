/*
 * Holds one DRARAVANCardType entry with a short ID, a description and a SystemType starting at 0.
 * CreateDate is not set here and keeps its type default, while the nullable LastChangeDate starts
 * null.
 */
namespace Flex.EntityFrameworkCore
{
    public class DRARAVANCardType
    {
        public DRARAVANCardType()
        {

            this.SystemType = 0;
        }

        public virtual short ID { get; set; }
        public virtual string Description { get; set; }
        public virtual int SystemType { get; set; }
        public virtual System.DateTime CreateDate { get; set; }
        public virtual System.Nullable<System.DateTime> LastChangeDate { get; set; }
    }
}
