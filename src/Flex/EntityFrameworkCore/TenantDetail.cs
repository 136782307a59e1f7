/*
 * Holds one detail row for a TenantID with optional site and SSP values and a shared flag;
 * TenantSSP and TenantFlags start at 0 rather than null.
 */
namespace Flex.EntityFrameworkCore
{
    public class TenantDetail
    {
        public TenantDetail()
        {
            TenantSSP = 0;
            TenantFlags = 0;
        }

        public virtual int ID { get; set; }
        public virtual int TenantID { get; set; }
        public virtual int? TenantSSP { get; set; }
        public virtual bool IsSharedSSP { get; set; }
        public virtual int? TenantFlags { get; set; }
        public virtual int? Site { get; set; }
        public virtual int? SSP { get; set; }
    }
}
