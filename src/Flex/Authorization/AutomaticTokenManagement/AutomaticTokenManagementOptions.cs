using System;

namespace Flex.Authorization.AutomaticTokenManagement
{
    /// <summary>
    /// Configuration options for automatic token management.
    /// </summary>
    public class AutomaticTokenManagementOptions
    {
        /// <summary>
        /// Gets or sets the time before the access token expiration when we should already renew the token.
        /// Default is 60 seconds.
        /// </summary>
        public TimeSpan RefreshBeforeExpiration { get; set; } = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Gets or sets the option to revoke the refresh token during signout. Default is true;
        /// </summary>
        public bool RevokeRefreshTokenOnSignout { get; set; } = true;

        /// <summary>
        /// Gets or sets the scheme to sign in.
        /// </summary>
        public string Scheme { get; set; }
    }
}
