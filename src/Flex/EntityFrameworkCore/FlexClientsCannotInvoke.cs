/*
 * One Name and Service entry tied to a FlexClient, both by a nullable ApiKey and by a FlexClient
 * reference.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class FlexClientsCannotInvoke
    {
        public virtual int UniqueKey { get; set; }
        public virtual Guid? ApiKey { get; set; }
        public virtual string? Name { get; set; }
        public virtual string? Service { get; set; }
        public virtual FlexClient? FlexClient { get; set; }
    }
}
