namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a scope that a client is allowed to use.  All clients will have openid, profile, email, Flex API, and identity resource.  Ensure all these are present
    /// </summary>
    public class FlexV2ClientScope
    {
        /// <summary>
        /// Represents a scope that a client is allowed to use.  All clients will have openid, profile, email, Flex API, and identity resource.  Ensure all these are present
        /// </summary>
        public FlexV2ClientScope()
        {
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual int Id { get; set; }



        /// <summary>
        /// an allowed scope
        /// </summary>
        public virtual string Scope { get; set; }



        /// <summary>
        /// ex. spa
        /// </summary>
        public virtual int ClientId { get; set; }



        /// <summary>
        /// client record
        /// </summary>
        public virtual FlexV2Client FlexV2Client { get; set; }

    }

}
