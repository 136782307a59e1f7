/*
 * One disabled-reason record, with a description, system type, short key and optional created and
 * updated times.
 */
using System;

namespace Flex.API.DataObjects
{
    public class DisabledReason
    {
        public virtual DateTime? Created { get; set; }
        public virtual string Description { get; set; }
        public virtual int SystemType { get; set; }
        public virtual short UniqueKey { get; set; }
        public virtual DateTime? Updated { get; set; }
    }
}
