using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : OperatorProfile table class.
 * 
 *  OperatorProfile table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// OperatorProfile table class
    /// </summary>
    public partial class DRARAVANOperatorProfile
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANOperatorProfile() {
            // All four collections start empty so that a new profile can take operators, tenants
            // and routes without null checks. Routes and DRARAVANOperatorRoutes are separate lists and
            // nothing here keeps them in step, so code that adds a route must update whichever
            // list it relies on. ReportsSharing stays null until it is assigned.
            this.Operators = new List<DRARAVANOperator>();
            this.Tenants = new List<DRARAVANOperatorTenant>();
            this.Routes = new List<RouteDefinition>();
            this.DRARAVANOperatorRoutes = new List<DRARAVANOperatorRoute>();
        }

        /// <summary>
        /// OperatorProfileName property: 
        /// </summary>
        public virtual string OperatorProfileName { get; set; }

        /// <summary>
        /// OperatorRights property: 
        /// </summary>
        public virtual byte[] OperatorRights { get; set; }

        /// <summary>
        /// OperatorAdminLevel property: 
        /// </summary>
        public virtual int? OperatorAdminLevel { get; set; }

        /// <summary>
        /// OperatorSpare1 property: 
        /// </summary>
        public virtual int? OperatorSpare1 { get; set; }

        /// <summary>
        /// OperatorSpare2 property: 
        /// </summary>
        public virtual int? OperatorSpare2 { get; set; }

        /// <summary>
        /// OperatorLevel property: 
        /// </summary>
        public virtual int? OperatorLevel { get; set; }

        /// <summary>
        /// OperatorHomePage property: 
        /// </summary>
        public virtual string OperatorHomePage { get; set; }

        /// <summary>
        /// OperatorHTMLView property: 
        /// </summary>
        public virtual string OperatorHTMLView { get; set; }

        /// <summary>
        /// ADPath property: 
        /// </summary>
        public virtual string ADPath { get; set; }

        /// <summary>
        /// LastChangedBy property: 
        /// </summary>
        public virtual string LastChangedBy { get; set; }

        /// <summary>
        /// Operators property: 
        /// </summary>
        public virtual IList<DRARAVANOperator> Operators { get; set; }

        /// <summary>
        /// Tenants property: 
        /// </summary>
        public virtual IList<DRARAVANOperatorTenant> Tenants { get; set; }

        /// <summary>
        /// ReportsSharing property:
        /// </summary>
        public virtual FlexV2ReportsSharing ReportsSharing { get; set; }

        /// <summary>
        /// Routes property:
        /// </summary>
        public virtual IList<RouteDefinition> Routes { get; set; }

        /// <summary>
        /// DRARAVANOperatorRoutes property:
        /// </summary>
        public virtual IList<DRARAVANOperatorRoute> DRARAVANOperatorRoutes { get; set; }
    }
}
