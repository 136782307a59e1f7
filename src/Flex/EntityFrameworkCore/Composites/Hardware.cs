using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the view dbo.Flex_Hardware: one hardware item with its parent.
/// </summary>
public class Hardware
{
    public virtual string Address { get; set; }

    public virtual Guid? UniqueKey { get; set; }

    public virtual string Type { get; set; }

    public virtual string Description { get; set; }

    public virtual Guid? ParentKey { get; set; }

    public virtual string ParentType { get; set; }
}
