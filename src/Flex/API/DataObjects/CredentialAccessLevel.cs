/*
 * Data holders for one credential's access level on a controller, and for a credential's whole set
 * of levels. CredentialAccessLevel holds site, controller, tenant and level numbers with an
 * optional activation window, temporary-upgrade settings, and floor and time defaults.
 * CredentialAccessLevelDetails holds those records beside a separate list of precision levels.
 * Neither type has methods or checks, so each field holds whatever a caller assigns.
 */
using Flex.API.DataObjects.Enumerations;
using Flex.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Flex.API.DataObjects
{
    public class CredentialAccessLevel
    {
        public virtual int Site { get; set; }
        public virtual int Controller { get; set; }
        public virtual int TenantId { get; set; }
        public virtual int AccessLevel { get; set; }
        public virtual bool PrecisionAccess { get; set; }
        /// <summary>
        /// TemporaryUpgrade, UpgradeDate and UpgradeDuration are all nullable, so an unset upgrade
        /// reads as null, not false or zero.
        /// </summary>
        public virtual bool? TemporaryUpgrade { get; set; }
        public virtual DateTime? UpgradeDate { get; set; }
        public virtual int? UpgradeDuration { get; set; }
        public virtual Guid PALUniqueKey { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual DateTime? Activation { get; set; }
        public virtual DateTime? Deactivation { get; set; }
        public virtual int? EscortCode { get; set; }
        public virtual int? LevelStatus { get; set; }
        public virtual string Description { get; set; }
        public virtual int SSPAccessLevel { get; set; }
        public virtual AccessLevelType AccessLevelType { get; set; }
        public virtual string Address { get; set; }
        public virtual int SecurityLevel { get; set; }
        public virtual bool UseFloorForAll { get; set; }
        public virtual bool UseTimeForAll { get; set; }
        public virtual int DefaultFloor { get; set; }
        public virtual int DefaultTime { get; set; }
        public virtual Guid ControllerKey { get; set; }
        public virtual Guid CredentialKey { get; set; }
        public Keycard KeyCard { get; set; }
    }
    public class CredentialAccessLevelDetails
    {
        /// <summary>
        /// Neither list has an initializer, so both are null until assigned.
        /// </summary>
        public List<CredentialAccessLevel> CredentialAccessLevels { get; set; }
        public List<PrecisionCredentialAccessLevel> PrecisionAccessLevels { get; set; }
    }
}
