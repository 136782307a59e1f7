/*
 * Describes one named entry on a controller, with a name, a description and a friendly name. It
 * also holds a nullable controller Guid, the AxisController object and a list of AxisConfig
 * settings.
 */
using System;
using System.Collections.Generic;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// IoInfoFromDatabase class, for IoInfo
    ///</summary>
    public class AxisIoInfo
    {
        public AxisIoInfo()
		{
			// Configurations starts empty, while Controller and AxisController are set
			// independently of each other.
			Configurations = new List<AxisConfig>();
		}

		#region Prototypal Properties

        public virtual System.Guid UniqueKey { get; set; }

        public virtual System.Guid? Controller { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        public virtual string FriendlyName { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties


        public virtual AxisController AxisController
        {
            get; set;
        }

        public virtual IList<AxisConfig> Configurations
        {
            get; set;
        }


		#endregion
    }
}
