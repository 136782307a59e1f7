using System;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.Composite
{
  /// <summary>
  /// 
  /// </summary>
  public class InternalPrecisionCredentialAccessLevel
  {
    /// <summary>
    /// 
    /// </summary>
    public virtual Guid PALUniqueKey { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int Site { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int Controller { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual Guid UniqueKey { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int TenantId { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int AccessLevel { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual bool PrecisionAccess { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual bool? TemporaryUpgrade { get; set; }

    /// <summary>
    /// 
    /// </summary>
    public virtual DateTime? UpgradeDate { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int? UpgradeDuration { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public int DoorId { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual string Description { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual Guid ControllerKey { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual Guid CredentialKey { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public Keycard KeyCard { get; set; }
  }

}
