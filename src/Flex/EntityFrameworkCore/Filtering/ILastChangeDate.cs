using System;

namespace Flex.EntityFrameworkCore.Filtering;

/// <summary>
/// Records that carry their creation and last change time.
/// </summary>
public interface ILastChangeDate
{
    DateTime? CreateDate { get; set; }

    DateTime? LastChangeDate { get; set; }
}
