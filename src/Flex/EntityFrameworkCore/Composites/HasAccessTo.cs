using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table functions dbo.FlexV2_HasAccessToByPersonnel(profile, key) and
/// dbo.FlexV2_HasAccessToByCredential(profile, key): a door or elevator a credential opens, with the
/// access level and time schedule that grant it.
/// </summary>
public class HasAccessTo
{
    public virtual Guid? PersonnelKey { get; set; }

    public virtual string Cardholder { get; set; }

    public virtual Guid? CredentialKey { get; set; }

    public virtual int KeyCardID { get; set; }

    public virtual decimal? KeyNumber { get; set; }

    public virtual int? TenantID { get; set; }

    public virtual int Site { get; set; }

    public virtual Guid? ControllerKey { get; set; }

    public virtual int SSPAccessLevel { get; set; }

    public virtual Guid? DoorKey { get; set; }

    public virtual string Address { get; set; }

    public virtual string Description { get; set; }

    public virtual bool Elevator { get; set; }

    public virtual int AccessLevelId { get; set; }

    public virtual string ALAddr { get; set; }

    public virtual string ALDescription { get; set; }

    public virtual int TimeSchedule { get; set; }

    public virtual string TSDesc { get; set; }

    public virtual int IsPrecision { get; set; }

    public virtual int IconType { get; set; }
}
