using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Links an operator to an account at an external identity provider by pairing the provider
    /// name with that provider's subject id.
    /// </summary>
    public class FlexV2ProviderLogin
    {
        /// <summary>
        /// Holds a ready list of claims so callers can add claims without a null check.
        /// </summary>
        public FlexV2ProviderLogin()
        {
            // Starts empty; claims returned by the provider are appended here.
            OperatorClaims = new List<FlexV2OperatorClaim>();
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual int Id { get; set; }



        /// <summary>
        /// External identity provider (google, aad, etc)
        /// </summary>
        public virtual string LoginProvider { get; set; }



        /// <summary>
        /// Identity sierra Operator key
        /// </summary>
        public virtual System.Guid OperatorId { get; set; }



        /// <summary>
        /// Identity provider subject id or user id
        /// </summary>
        public virtual string SubjectId { get; set; }



        /// <summary>
        /// Operator record
        /// </summary>
        public virtual DRARAVANOperator OperatorRecord { get; set; }



        /// <summary>
        /// External Identity (Google/AAD/FB/etc) may come with claims (Name, Email, other user profile attributes that we will capture and record)
        /// </summary>
        public virtual IList<FlexV2OperatorClaim> OperatorClaims { get; set; }
    }
}
