/*
 * Describes one photo stored for a user: tenant, index, name, description, flags and rights mask,
 * with navigation to its Personnel. The constructor sets Flags and RightsMask to 0. There is no
 * Equals override, so instances compare by reference.
 */
using System;

#nullable disable

namespace Flex.EntityFrameworkCore
{
    public partial class Photo
    {
        public Photo()
        {
            Flags = 0;
            RightsMask = 0;
        }

        public virtual int PhotoID { get; set; }
        public virtual int TenantID { get; set; }
        public virtual int UserID { get; set; }
        public virtual int PhotoIndex { get; set; }
        public virtual string PhotoName { get; set; }
        public virtual string Description { get; set; }
        public virtual int? Flags { get; set; }
        public virtual int? RightsMask { get; set; }
        public virtual Guid UniqueKey { get; set; }


        public virtual Personnel Personnel { get; set; }
    }
}
