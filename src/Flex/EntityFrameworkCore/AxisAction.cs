/*
 * Describes an action with string identifiers and a name, keyed by a Guid, and owns a list of
 * AxisActionParameter entries.
 */
using System;
using System.Collections.Generic;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AxisActionFromDatabase class, for AxisAction
    ///</summary>
    public class AxisAction
    {
        public AxisAction()
		{
			// Starting with an empty list lets callers add parameters at once; nothing here fills
			// or checks the list.
			Parameters = new List<AxisActionParameter>();
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual string ActionID { get; set; }

        public virtual string TemplateToken { get; set; }

        public virtual string Name { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties

        public virtual IList<AxisActionParameter> Parameters
        {
            get; set;
        }


		#endregion

    }
}
