/*
 * Describes a rule with string filters and a start event, a nullable Enabled flag and two Guid
 * references, Controller and PrimaryAction, alongside an AxisAction object in Action.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AxisActionRuleFromDatabase class, for AxisActionRule
    ///</summary>
    public class AxisActionRule
    {
        public AxisActionRule()
		{
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual System.Guid? Controller { get; set; }

        public virtual string RuleID { get; set; }

        public virtual string Name { get; set; }

        public virtual System.Guid? PrimaryAction { get; set; }

        /// <summary>
        /// Enabled is a bool?, so a rule can be neither on nor off until it is set.
        /// </summary>
        public virtual bool? Enabled { get; set; }

        public virtual string StartEvent { get; set; }

        public virtual string TopicFilter { get; set; }

        public virtual string MessageFilter { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties


        /// <summary>
        /// Nothing here keeps this object and the PrimaryAction Guid in step.
        /// </summary>
        public virtual AxisAction Action
        {
            get; set;
        }


		#endregion

    }
}
