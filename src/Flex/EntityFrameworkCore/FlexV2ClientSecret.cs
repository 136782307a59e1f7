using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Stores client secrets.  Mostly for Back-Channel clients from ARXWeb, but most OIDC clients will have an empty list of these.
    /// </summary>
    public class FlexV2ClientSecret
    {
        /// <summary>
        /// Stores client secrets.  Mostly for Back-Channel clients from ARXWeb, but most OIDC clients will have an empty list of these.
        /// </summary>
        public FlexV2ClientSecret()
        {
        }


        /// <summary>
        /// IdentitySierra key
        /// </summary>
        public virtual int Id { get; set; }



        /// <summary>
        /// User friendly explanation of this secret
        /// </summary>
        public virtual string Description { get; set; }



        /// <summary>
        /// Hashed value of secret. Only Sha256 is suppoorted.
        /// </summary>
        public virtual string Value { get; set; }



        /// <summary>
        /// When will this secret expire?  Needed for back channel clients with access to certificates / private keys.
        /// </summary>
        public virtual DateTime? Expiration { get; set; }



        /// <summary>
        /// The type dictates whether this is a hashed version of a raw shared secret (pwd like), or another secret type
        /// like an X509 public key.  For *public clients*, you would upload the X509 cert registered with Identity Provider,
        /// so that it can be verified to be one of the private keys of this client.
        /// </summary>
        public virtual string Type { get; set; }



        /// <summary>
        /// For auditing, when was this secret created?
        /// </summary>
        public virtual DateTime Created { get; set; }



        /// <summary>
        /// Client identifier
        /// </summary>
        public virtual int ClientId { get; set; }



        /// <summary>
        /// client record.
        /// </summary>
        public virtual FlexV2Client FlexV2Client { get; set; }

    }

}
