using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_WhoDoesNotHaveAccessToDoor(key, profile): a
/// cardholder and credential that do not open the door.
/// </summary>
public class DoorNoAccess
{
    public virtual Guid PersonnelKey { get; set; }

    public virtual int? UserId { get; set; }

    public virtual string LastName { get; set; }

    public virtual string FirstName { get; set; }

    public virtual int? EmployeeId { get; set; }

    public virtual int PersonnelType { get; set; }

    public virtual int KeyCardId { get; set; }

    public virtual decimal? CardNumber { get; set; }

    public virtual int? CardType { get; set; }

    public virtual DateTime? StartDate { get; set; }
}
