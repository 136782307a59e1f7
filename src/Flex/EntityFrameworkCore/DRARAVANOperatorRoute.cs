using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : OperatorRoute table class.
 * 
 *  OperatorRoute table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// OperatorRoute table class
    /// </summary>
    public class DRARAVANOperatorRoute
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANOperatorRoute() 
        {
        }

        /// <summary>
        /// UniqueKey property:
        /// </summary>
        public virtual int UniqueKey { get; set; }

        /// <summary>
        /// OperatorProfileName property: 
        /// </summary>
        public virtual string OperatorProfileName { get; set; }

        /// <summary>
        /// RouteID property: 
        /// </summary>
        public virtual int? RouteID { get; set; }

        /// <summary>
        /// DRARAVANOperatorProfile property: 
        /// </summary>
        public virtual DRARAVANOperatorProfile DRARAVANOperatorProfile { get; set; }

        /// <summary>
        /// RouteDefinition property: 
        /// </summary>
        public virtual RouteDefinition RouteDefinition { get; set; }
    }
}
