namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents and external site that can access this site cross site resource requests
    /// </summary>
    public class FlexV2ClientCorsOrigin
    {
        /// <summary>
        /// Represents and external site that can access this site cross site resource requests
        /// </summary>
        public FlexV2ClientCorsOrigin()
        {
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual int Id { get; set; }



        /// <summary>
        /// User agent CORS origin ex. http://localhost:5100
        /// </summary>
        public virtual string Origin { get; set; }



        /// <summary>
        /// Client identifier  ex. spa
        /// </summary>
        public virtual int ClientId { get; set; }



        /// <summary>
        /// Client record ex. spa
        /// </summary>
        public virtual FlexV2Client FlexV2Client { get; set; }

    }

}
