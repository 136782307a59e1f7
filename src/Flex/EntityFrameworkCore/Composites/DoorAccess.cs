using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_WhoHasAccessToDoor(key, profile): a cardholder
/// and credential that open the door, with the access level that grants it.
/// </summary>
public class DoorAccess
{
    public virtual Guid PersonnelKey { get; set; }

    public virtual int? UserId { get; set; }

    public virtual int? TenantId { get; set; }

    public virtual string LastName { get; set; }

    public virtual string FirstName { get; set; }

    public virtual string Department { get; set; }

    public virtual string Location { get; set; }

    public virtual string Title { get; set; }

    public virtual int KeyCardId { get; set; }

    public virtual decimal? CardNumber { get; set; }

    public virtual int? CardType { get; set; }

    public virtual bool CardActive { get; set; }

    public virtual DateTime? StartDate { get; set; }

    public virtual DateTime? StopDate { get; set; }

    public virtual int AccessLevel { get; set; }

    public virtual string ALDescription { get; set; }

    public virtual int CalcTimeSchedule { get; set; }

    public virtual int GroupId { get; set; }

    public virtual int IsPrecision { get; set; }

    public virtual int IsTemporary { get; set; }
}
