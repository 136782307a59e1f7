namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents OIDC client's log out redirect (used for SPA)
    /// </summary>
    public class FlexV2ClientPostLogoutRedirectUri
    {
        /// <summary>
        /// Represents OIDC client's log out redirect (used for SPA)
        /// </summary>
        public FlexV2ClientPostLogoutRedirectUri()
        {
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual int Id { get; set; }



        /// <summary>
        /// User agent logout redirect ex. http://localhost:5100/user/logout
        /// </summary>
        public virtual string PostLogoutRedirectUri { get; set; }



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
