using System;
using Flex.API.DataObjects.Enumerations;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.Composite
{
  /// <summary>
  /// 
  /// </summary>
  public class InternalCredentialAccessLevel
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
    public virtual Guid UniqueKey { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual DateTime? Activation { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual DateTime? Deactivation { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int? EscortCode { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int? LevelStatus { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual string Description { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int SSPAccessLevel { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual AccessLevelType AccessLevelType { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int? RightsMask { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int? PackedAddress { get; set; }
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
