using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Claim of an operator, as received from an external login provider
    /// </summary>
    public class FlexV2OperatorClaim
    {
        public FlexV2OperatorClaim()
        {
        }

        /// <summary>
        /// Identity key
        /// </summary>
        public virtual int Id { get; set; }

        public virtual string ClaimType { get; set; }

        public virtual string ClaimValue { get; set; }

        /// <summary>
        /// Operator (DRARAVANOperator.UniqueKey)
        /// </summary>
        public virtual Guid OperatorId { get; set; }

        /// <summary>
        /// External login the claim came with (FlexV2ProviderLogin.Id)
        /// </summary>
        public virtual int LoginProvider { get; set; }

        public virtual DRARAVANOperator OperatorRecord { get; set; }

        public virtual FlexV2ProviderLogin Provider { get; set; }
    }
}
