namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Key/value property of a client
    /// </summary>
    public class FlexV2ClientProperty
    {
        public FlexV2ClientProperty()
        {
        }

        /// <summary>
        /// Identity key
        /// </summary>
        public virtual int Id { get; set; }

        public virtual string Key { get; set; }

        public virtual string Value { get; set; }

        /// <summary>
        /// Client identifier (FlexV2Client.Id)
        /// </summary>
        public virtual int ClientId { get; set; }

        public virtual FlexV2Client FlexV2Client { get; set; }
    }
}
