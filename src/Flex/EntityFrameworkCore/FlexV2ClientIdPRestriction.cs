namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// represents an external identity provider that is restricted to a client
    /// </summary>
    public class FlexV2ClientIdPRestriction
    {
        /// <summary>
        /// represents an external identity provider that is restricted to a client
        /// </summary>
        public FlexV2ClientIdPRestriction()
        {
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual int Id { get; set; }



        /// <summary>
        /// External identity provider name, ex. google
        /// </summary>
        public virtual string Provider { get; set; }



        /// <summary>
        /// Client identifier, ex. 2
        /// </summary>
        public virtual int ClientId { get; set; }



        /// <summary>
        /// Client record
        /// </summary>
        public virtual FlexV2Client FlexV2Client { get; set; }

    }

}
