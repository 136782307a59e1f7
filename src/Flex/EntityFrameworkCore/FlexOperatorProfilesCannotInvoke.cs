/*
 * One Name and Service entry tied to a Profile string, with no reference to any other type.
 */
namespace Flex.EntityFrameworkCore
{
    public class FlexOperatorProfilesCannotInvoke
    {
        public virtual int UniqueKey { get; set; }
        public virtual string? Profile { get; set; }
        public virtual string? Name { get; set; }
        public virtual string? Service { get; set; }
    }
}
