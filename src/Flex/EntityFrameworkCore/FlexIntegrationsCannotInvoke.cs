/*
 * One Name and Service entry tied to a FlexIntegration, both by a nullable SystemID and by a
 * FlexIntegration reference.
 */
namespace Flex.EntityFrameworkCore
{
    public class FlexIntegrationsCannotInvoke
    {
        public virtual int UniqueKey { get; set; }
        public virtual int? SystemID { get; set; }
        public virtual string? Name { get; set; }
        public virtual string? Service { get; set; }
        public virtual FlexIntegration? FlexIntegration { get; set; }
    }
}
