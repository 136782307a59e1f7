namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Claim that the identity server adds to the tokens of a client
    /// </summary>
    public class FlexV2ClientClaim
    {
        public FlexV2ClientClaim()
        {
        }

        /// <summary>
        /// Identity key
        /// </summary>
        public virtual int Id { get; set; }

        public virtual string Type { get; set; }

        public virtual string Value { get; set; }

        /// <summary>
        /// Client identifier (FlexV2Client.Id)
        /// </summary>
        public virtual int ClientId { get; set; }

        public virtual FlexV2Client FlexV2Client { get; set; }
    }
}
