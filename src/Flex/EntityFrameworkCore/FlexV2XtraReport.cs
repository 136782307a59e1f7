using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// A stored report layout, kept as raw bytes alongside a display name.
    /// </summary>
    public class FlexV2XtraReport
    {
        /// <summary>
        /// No defaults are set; LayoutData stays null until assigned.
        /// </summary>
        public FlexV2XtraReport()
        {
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual Guid UniqueKey { get; set; }



        /// <summary>
        /// Report friendly name
        /// </summary>
        public virtual string DisplayName { get; set; }



        /// <summary>
        /// Report layout data
        /// </summary>
        public virtual byte[] LayoutData { get; set; }

    }

}
