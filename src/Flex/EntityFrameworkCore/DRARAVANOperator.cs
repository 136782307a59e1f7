using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : Operator table class.
 * 
 *  Operator table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Operator table class
    /// </summary>
    public class DRARAVANOperator
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANOperator()
        {
            // OperatorEnabled starts at 1 while OperatorAllowWebUse and OperatorAllowFusionXAccess
            // start at 0. A new operator is therefore enabled but has neither kind of access until
            // it is granted. ForceChangePw is nullable, and setting it to false gives a new
            // operator a definite value rather than null.
            this.OperatorEnabled = 1;
            this.OperatorAllowWebUse = 0;
            this.ForceChangePw = false;
            this.OperatorAllowFusionXAccess = 0;
            // Every collection navigation starts as an empty list, so code can add to or enumerate
            // it on a new operator without a null check. These lists belong to this instance, and
            // replacing one through its setter drops whatever was added before. PasswordResetDate
            // and the Guid UniqueKey are not set here and keep their type defaults, so callers
            // must assign them.
            this.WebHooks = new List<FlexV2WebHookRegistration>();
            this.Claims = new List<FlexV2OperatorClaim>();
            this.ExternalLogins = new List<FlexV2ProviderLogin>();
            this.Tokens = new List<FlexV2OperatorToken>();
            this.Audits = new List<FlexV2Audit>();
            this.Settings = new List<DRARAVANSetting>();
            this.Dashboards = new List<FlexV2Dashboard>();
            this.Reports = new List<FlexV2Report>();
            this.FlexClients = new List<FlexClient>();
            this.FlexIntegrations = new List<FlexIntegration>();
            this.FlexV2Clients = new List<FlexV2Client>();
        }

        /// <summary>
        /// UniqueKey property:
        /// </summary>
        public virtual System.Guid UniqueKey { get; set; }

        /// <summary>
        /// OperatorUserName property: 
        /// </summary>
        public virtual string OperatorUserName { get; set; }

        /// <summary>
        /// OperatorProfileLevel property: 
        /// </summary>
        public virtual int? OperatorProfileLevel { get; set; }

        /// <summary>
        /// OperatorProfileName property: 
        /// </summary>
        public virtual string OperatorProfileName { get; set; }

        /// <summary>
        /// OperatorPassword property: 
        /// </summary>
        public virtual string OperatorPassword { get; set; }

        /// <summary>
        /// OperatorCRC property: 
        /// </summary>
        public virtual int? OperatorCRC { get; set; }

        /// <summary>
        /// OperatorFileCheck property: 
        /// </summary>
        public virtual bool? OperatorFileCheck { get; set; }

        /// <summary>
        /// OperatorLockout property: 
        /// </summary>
        public virtual bool? OperatorLockout { get; set; }

        /// <summary>
        /// OperatorLockedOut property: 
        /// </summary>
        public virtual bool? OperatorLockedOut { get; set; }

        /// <summary>
        /// OperatorAttempts property: 
        /// </summary>
        public virtual int? OperatorAttempts { get; set; }

        /// <summary>
        /// OperatorLockoutHours property: 
        /// </summary>
        public virtual int? OperatorLockoutHours { get; set; }

        /// <summary>
        /// OperatorLogonLimit property: 
        /// </summary>
        public virtual int? OperatorLogonLimit { get; set; }

        /// <summary>
        /// OperatorLogonDays property: 
        /// </summary>
        public virtual int? OperatorLogonDays { get; set; }

        /// <summary>
        /// OperatorFailedLogons property: 
        /// </summary>
        public virtual int? OperatorFailedLogons { get; set; }

        /// <summary>
        /// OperatorLogons property: 
        /// </summary>
        public virtual int? OperatorLogons { get; set; }

        /// <summary>
        /// OperatorCreationDate property: 
        /// </summary>
        public virtual DateTime? OperatorCreationDate { get; set; }

        /// <summary>
        /// OperatorLastLogon property: 
        /// </summary>
        public virtual DateTime? OperatorLastLogon { get; set; }

        /// <summary>
        /// OperatorSettingsInDB property: 
        /// </summary>
        public virtual int? OperatorSettingsInDB { get; set; }

        /// <summary>
        /// OperatorEnabled property:
        /// </summary>
        public virtual int OperatorEnabled { get; set; }

        /// <summary>
        /// OperatorAllowWebUse property:
        /// </summary>
        public virtual int OperatorAllowWebUse { get; set; }

        /// <summary>
        /// PasswordResetDate property: 
        /// </summary>
        public virtual DateTime PasswordResetDate { get; set; }

        /// <summary>
        /// ForceChangePw property: 
        /// </summary>
        public virtual bool? ForceChangePw { get; set; }

        /// <summary>
        /// SecurityStamp property: 
        /// </summary>
        public virtual string SecurityStamp { get; set; }

        /// <summary>
        /// Email property: 
        /// </summary>
        public virtual string Email { get; set; }

        /// <summary>
        /// Name property: 
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Notes property:
        /// </summary>
        public virtual string Notes { get; set; }

        /// <summary>
        /// OperatorAllowFusionXAccess property:
        /// </summary>
        public virtual int OperatorAllowFusionXAccess { get; set; }

        /// <summary>
        /// Profile property: 
        /// </summary>
        public virtual DRARAVANOperatorProfile Profile { get; set; }

        /// <summary>
        /// WebHooks property: 
        /// </summary>
        public virtual IList<FlexV2WebHookRegistration> WebHooks { get; set; }

        /// <summary>
        /// Claims property:
        /// </summary>
        public virtual IList<FlexV2OperatorClaim> Claims { get; set; }

        /// <summary>
        /// ExternalLogins property:
        /// </summary>
        public virtual IList<FlexV2ProviderLogin> ExternalLogins { get; set; }

        /// <summary>
        /// Tokens property:
        /// </summary>
        public virtual IList<FlexV2OperatorToken> Tokens { get; set; }

        /// <summary>
        /// Audits property:
        /// </summary>
        public virtual IList<FlexV2Audit> Audits { get; set; }

        /// <summary>
        /// Settings property:
        /// </summary>
        public virtual IList<DRARAVANSetting> Settings { get; set; }

        /// <summary>
        /// Dashboards property:
        /// </summary>
        public virtual IList<FlexV2Dashboard> Dashboards { get; set; }

        /// <summary>
        /// Reports property:
        /// </summary>
        public virtual IList<FlexV2Report> Reports { get; set; }

        /// <summary>
        /// FlexClients property:
        /// </summary>
        public virtual IList<FlexClient> FlexClients { get; set; }

        /// <summary>
        /// FlexIntegrations property:
        /// </summary>
        public virtual IList<FlexIntegration> FlexIntegrations { get; set; }

        /// <summary>
        /// FlexV2Clients property:
        /// </summary>
        public virtual IList<FlexV2Client> FlexV2Clients { get; set; }
    }
}
