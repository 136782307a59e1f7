using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2ReportsSharing
    {
        public FlexV2ReportsSharing()
        {
            OperatorProfiles = new List<DRARAVANOperatorProfile>();
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual Guid UniqueKey { get; set; }


        /// <summary>
        /// Report identity
        /// </summary>
        public virtual Guid Report { get; set; }



        /// <summary>
        /// Share this with a Rights mask 
        /// </summary>
        public virtual string OperatorProfile { get; set; }


        /// <summary>
        /// Operators with this profile get read/write
        /// </summary>
        public virtual bool? CanEdit { get; set; }



        /// <summary>
        /// Reference profiles mandated from the Rights mask rights
        /// </summary>
        public virtual IList<DRARAVANOperatorProfile> OperatorProfiles { get; set; }




        /// <summary>
        /// Operator
        /// </summary>
        public virtual FlexV2Report ReportRecord { get; set; }

    }

}
