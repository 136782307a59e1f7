namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents an OIDC login success landing page (used for SPAs)
    /// </summary>
    public class FlexV2ClientRedirectUri
    {
        /// <summary>
        /// Represents an OIDC login success landing page (used for SPAs)
        /// </summary>
        public FlexV2ClientRedirectUri()
        {
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual int Id { get; set; }



        /// <summary>
        /// User agent redirect url ex. http://localhost:5100/user/login
        /// </summary>
        public virtual string RedirectUri { get; set; }




        /// <summary>
        /// Client identifier ex. spa
        /// </summary>
        public virtual int ClientId { get; set; }



        /// <summary>
        /// Client record ex. spa
        /// </summary>
        public virtual FlexV2Client FlexV2Client { get; set; }

    }

}
