using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// A saved report owned by one operator; Sharing lists the profile groups it is shared with.
    /// </summary>
    public class FlexV2Report
    {
        /// <summary>
        /// Starts as a bar chart with no sharing entries.
        /// </summary>
        public FlexV2Report()
        {
            // 0 is the bar chart type, as documented on Type below.
            Type = 0;
            // Starts empty so sharing rows can be added without a null check.
            Sharing = new List<FlexV2ReportsSharing>();
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual Guid UniqueKey { get; set; }



        /// <summary>
        /// Operator
        /// </summary>
        public virtual Guid OperatorKey { get; set; }



        /// <summary>
        /// Report name
        /// </summary>
        public virtual string Name { get; set; }



        /// <summary>
        /// Json configuration object
        /// </summary>
        public virtual string Data { get; set; }



        /// <summary>
        /// Share this with a Rights mask 
        /// </summary>
        public virtual bool? Shared { get; set; }


        /// <summary>
        /// 0 barchart 1 pie chart
        /// </summary>
        public virtual int Type { get; set; }



        /// <summary>
        /// Operator
        /// </summary>
        public virtual DRARAVANOperator OperatorRecord { get; set; }



        /// <summary>
        /// Groups the report is shared to.
        /// </summary>
        public virtual IList<FlexV2ReportsSharing> Sharing { get; set; }

    }

}
