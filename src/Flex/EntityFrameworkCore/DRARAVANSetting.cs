using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : Setting table class.
 * 
 *  Setting table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Setting table class
    /// </summary>
    public class DRARAVANSetting
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANSetting() 
        {
        }

        /// <summary>
        /// SettingID property: 
        /// </summary>
        public virtual int SettingID { get; set; }

        /// <summary>
        /// KeyName property: Unique text identifying the setting.
        /// </summary>
        public virtual string KeyName { get; set; }

        /// <summary>
        /// SettingName property: 
        /// </summary>
        public virtual string SettingName { get; set; }

        /// <summary>
        /// SettingType property: Numeric category for identifying the setting context.
        /// </summary>
        public virtual int SettingType { get; set; }

        /// <summary>
        /// SettingGroup property: 
        /// </summary>
        public virtual int SettingGroup { get; set; }

        /// <summary>
        /// SettingRestriction property: 
        /// </summary>
        public virtual int SettingRestriction { get; set; }

        /// <summary>
        /// StationName property: Scopes the setting to a station by name
        /// </summary>
        public virtual string StationName { get; set; }

        /// <summary>
        /// OperatorName property: Scopes the setting to an operator
        /// </summary>
        public virtual string OperatorName { get; set; }

        /// <summary>
        /// StationLevel property: Scopes the setting to a station level
        /// </summary>
        public virtual int StationLevel { get; set; }

        /// <summary>
        /// OperatorType property: Scopes the setting to an operator type
        /// </summary>
        public virtual int OperatorType { get; set; }

        /// <summary>
        /// OperatorProfile property: Scopes the setting to an operator profile
        /// </summary>
        public virtual int OperatorProfile { get; set; }

        /// <summary>
        /// ValueSetting1 property: 
        /// </summary>
        public virtual int ValueSetting1 { get; set; }

        /// <summary>
        /// ValueSetting2 property: 
        /// </summary>
        public virtual int ValueSetting2 { get; set; }

        /// <summary>
        /// ValueSetting3 property: 
        /// </summary>
        public virtual int ValueSetting3 { get; set; }

        /// <summary>
        /// ValueSetting4 property: 
        /// </summary>
        public virtual int ValueSetting4 { get; set; }

        /// <summary>
        /// DateSetting property: 
        /// </summary>
        public virtual DateTime DateSetting { get; set; }

        /// <summary>
        /// StringSetting1 property: 
        /// </summary>
        public virtual string StringSetting1 { get; set; }

        /// <summary>
        /// StringSetting2 property: 
        /// </summary>
        public virtual string StringSetting2 { get; set; }

        /// <summary>
        /// StringSetting3 property: 
        /// </summary>
        public virtual string StringSetting3 { get; set; }

        /// <summary>
        /// StringSetting4 property: 
        /// </summary>
        public virtual string StringSetting4 { get; set; }

        /// <summary>
        /// OperatorKey property: Scopes the setting to an operator unique key
        /// </summary>
        public virtual Guid? OperatorKey { get; set; }

        /// <summary>
        /// DRARAVANOperator property: 
        /// </summary>
        public virtual DRARAVANOperator DRARAVANOperator { get; set; }
    }
}
