using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// One stored widget on an operator's dashboard; an operator can own many rows, each holding
    /// the JSON settings for one widget.
    /// </summary>
    public class FlexV2Dashboard
    {
        /// <summary>
        /// No defaults are set, so Widget and Data stay null until assigned.
        /// </summary>
        public FlexV2Dashboard()
        {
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
        /// Widget name
        /// </summary>
        public virtual string Widget { get; set; }



        /// <summary>
        /// Json configuration object
        /// </summary>
        public virtual string Data { get; set; }



        /// <summary>
        /// Operator
        /// </summary>
        public virtual DRARAVANOperator OperatorRecord { get; set; }

    }


}
