namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Grant type a client may use
    /// </summary>
    public class FlexV2ClientGrantType
    {
        public FlexV2ClientGrantType()
        {
        }

        /// <summary>
        /// Identity key
        /// </summary>
        public virtual int Id { get; set; }

        public virtual string GrantType { get; set; }

        /// <summary>
        /// Client identifier (FlexV2Client.Id)
        /// </summary>
        public virtual int ClientId { get; set; }

        public virtual FlexV2Client FlexV2Client { get; set; }
    }
}
