/*
 * Per-request source of the signed-in operator's identity, profile and right bits. It reads the
 * user id from the request's claims principal and loads the operator row and profile rights from
 * the database into a private State. That state is shared across requests through IMemoryCache,
 * keyed by the user's Guid. Property getters call LoadProfileInfo first, so the first access
 * triggers the load and later accesses reuse the instance's _state. The indexer turns the loaded
 * BitArray into RightsDetail objects, memoised per right for the life of this instance.
 */
using Flex.EntityFrameworkCore;
using Flex.Privileges;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace Flex.Authorization
{
    public class OperatorRightsStore : IOperatorRightsStore
    {
        #region Constructor

        public OperatorRightsStore(
            IServiceProvider serviceProvider,
            IHttpContextAccessor context,
            ISession<OperatorRightsStore> logger,
            IMemoryCache memoryCache
            )
        {
            _context = context;
            _logger = logger;
            _logger.Level = Level.Verbose;
            _memoryCache = memoryCache;
            // When an HTTP request is active at construction time, its scoped RequestServices are
            // preferred. Database contexts created later then resolve their dependencies from the
            // request scope rather than the root provider.
            _serviceProvider = context.HttpContext?.RequestServices ?? serviceProvider;
        }

        #endregion

        #region Privates

        private readonly IHttpContextAccessor _context;
        private readonly ISession<OperatorRightsStore> _logger;
        private readonly IMemoryCache _memoryCache;
        private readonly IServiceProvider _serviceProvider;

        private static readonly TimeSpan ProfileCacheLifetime = TimeSpan.FromMinutes(5);

        private string _clientId;
        private State _state;

        private const string NameIdentifier = "name";
        private const string OperatorIdIdentifier = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";

        /// <summary>
        /// Absolute expiration means a cached State is dropped five minutes after it is stored,
        /// however often it is read. Rights changed in the database can therefore take up to that
        /// long to show.
        /// </summary>
        private readonly MemoryCacheEntryOptions _options = new MemoryCacheEntryOptions().SetAbsoluteExpiration(ProfileCacheLifetime);

        /// <summary>
        /// Memoises RightsDetail per right for this store instance only, so repeated checks of one
        /// right within a request skip attribute reflection and bit decoding.
        /// </summary>
        private readonly Dictionary<UserRights, RightsDetail> _userRights = new Dictionary<UserRights, RightsDetail>();

        #endregion

        #region Methods

        /// <summary>
        /// Returns true immediately once _state is set, whether it came from the cache or the
        /// database, so only the first call per instance does any work.
        /// </summary>
        public bool LoadProfileInfo()
        {
            if (_state != null)
            {
                return true;
            }
            return LoadProfileInfoByClaims(_context.HttpContext?.User);
        }
        /// <summary>
        /// Returns false when no user id claim exists, no operator row matches the id, or the
        /// profile has no right bytes. Only the last of these leaves _state assigned, without
        /// Rights, and not cached. Later LoadProfileInfo calls on this instance then return true
        /// without retrying.
        /// </summary>
        private bool LoadProfileInfoByClaims(ClaimsPrincipal principal)
        {
            using (_logger.TrackMethod(Level.Debug, this, nameof(LoadProfileInfoByClaims)))
            {
                var userId = GetUserId(principal);
                if (userId == Guid.Empty)
                {
                    return false;
                }

                // A cache hit reuses the State built by an earlier request for the same user id,
                // skipping the database query entirely.
                if (_memoryCache.TryGetValue(userId, out State currentState))
                {
                    _state = currentState;
                    return true;
                }

                // ActivatorUtilities builds the model with constructor arguments resolved from
                // _serviceProvider. The using declaration disposes it when the method exits.
                using var context = ActivatorUtilities.CreateInstance<DraravanFusionModel>(_serviceProvider);

                var info = context.DRARAVANOperators
                    .AsNoTracking()
                    .Where(p => p.UniqueKey == userId)
                    .Select(p => new
                    {
                        p.OperatorUserName,
                        p.OperatorProfileName,
                        p.Profile.OperatorRights,
                        p.Profile.OperatorAdminLevel,
                        p.Name,
                        p.Email,
                        p.OperatorAllowFusionXAccess
                    })
                    .FirstOrDefault();

                if (info == null)
                {
                    return false;
                }

                // A null admin level is treated as 0.
                var adminLevel = info.OperatorAdminLevel ?? 0;

                // Levels 3 and 1 swap places and every other value passes through. For example,
                // stored 3 gives AdminLevel 1, stored 1 gives 3, and stored 2 or 0 stays
                // unchanged.
                _state = new State
                {
                    AdminLevel =
                        adminLevel == 3 ? 1 :
                        adminLevel == 1 ? 3 :
                        adminLevel,
                    OperatorProfile = info.OperatorProfileName,
                    Username = info.OperatorUserName,
                    Email = info.Email,
                    Name = info.Name,
                    AllowWebUse = info.OperatorAllowFusionXAccess > 0
                };

                // Only a profile with at least one rights byte is cached. Each byte feeds eight
                // bits of the BitArray, so two bytes give bits 0 to 15.
                if (info?.OperatorRights?.Any() == true)
                {
                    _state.Rights = new BitArray(info.OperatorRights);
                    _memoryCache.Set(userId, _state, _options);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns Guid.Empty for a null principal or a missing or empty id claim. Callers treat
        /// that as "no user".
        /// </summary>
        private Guid GetUserId(ClaimsPrincipal principal)
        {
            using (_logger.TrackMethod(Level.Debug, this, nameof(GetUserId)))
            {
                if (principal == null)
                {
                    _logger.LogVerbose("Unable to load user id due to claims principle being null.");
                    return Guid.Empty;
                }

                // Accepts either the WS-Federation nameidentifier claim or the OpenID Connect
                // "sub" claim. Whichever appears first in the claim list wins.
                var claim = principal.Claims.FirstOrDefault(p => p.Type == OperatorIdIdentifier || p.Type == "sub");

                if (string.IsNullOrEmpty(claim?.Value))
                {
                    _logger.LogVerbose("Unable to locate user id claim.");
                    return Guid.Empty;
                }

                _logger.LogString(Level.Debug, "User Id", claim.Value);

                // A claim value that is not a GUID string makes the Guid constructor throw
                // FormatException.
                return new Guid(claim.Value);
            }
        }

        /// <summary>
        /// Prefers the "name" claim and only queries the database by user id when that claim is
        /// absent. It returns null when neither source yields a name.
        /// </summary>
        private string GetUsername(ClaimsPrincipal principal)
        {
            using (_logger.TrackMethod(Level.Debug, this, nameof(GetUsername)))
            {
                if (principal == null)
                {
                    _logger.LogVerbose("Unable to load username due to claims principle being null.");
                    return null;
                }

                var claim = principal.Claims?.FirstOrDefault(p => p.Type == NameIdentifier);

                if (claim != null)
                {
                    return claim.Value;
                }

                // If not found then look up the username by the user id
                var uniqueKey = GetUserId(principal);

                if (uniqueKey == Guid.Empty)
                {
                    return null;
                }

                using var context = ActivatorUtilities.CreateInstance<DraravanFusionModel>(_serviceProvider);

                // The projection runs before FirstOrDefault, so only the key and user name columns
                // are read for the matching operator.
                var data = context.DRARAVANOperators
                    .AsNoTracking()
                    .Select(p => new
                    {
                        p.UniqueKey,
                        p.OperatorUserName
                    })
                    .FirstOrDefault(p => p.UniqueKey == uniqueKey);

                _logger.LogString(Level.Debug, "Username", data?.OperatorUserName);

                return data?.OperatorUserName;
            }
        }

        private bool GetIsAuthenticated(ClaimsPrincipal principal)
        {
            using (_logger.TrackMethod(Level.Debug, this, nameof(GetIsAuthenticated)))
            {
                // A principal counts as authenticated if its primary identity or any of its other
                // identities is authenticated. This covers principals that combine several
                // identities.
                var isAuthenticated = principal != null && (principal.Identity?.IsAuthenticated == true || principal.Identities.Any(identity => identity.IsAuthenticated));

                _logger.LogBool(Level.Verbose, "Is Authenticated", isAuthenticated);

                return isAuthenticated;
            }
        }

        /// <summary>
        /// Reads the client identifier from either a "flex:client" or a "client_id" claim. It
        /// returns null for a null principal or when neither claim exists.
        /// </summary>
        private string GetClientId(ClaimsPrincipal principal)
        {
            using (_logger.TrackMethod(Level.Debug, this, nameof(GetClientId)))
            {
                if (principal == null)
                {
                    return null;
                }

                var claim = principal.Claims.FirstOrDefault(p => p.Type == "flex:client" || p.Type == "client_id");

                _logger.LogString(Level.Debug, "Client Id", claim?.Value);

                return claim?.Value;
            }
        }

        #endregion

        #region Models

        /// <summary>
        /// Snapshot of the operator's profile that is stored in IMemoryCache and shared by every
        /// store instance serving the same user id.
        /// </summary>
        private class State
        {
            public int AdminLevel { get; set; }
            public string Email { get; set; }
            public string Name { get; set; }
            public string OperatorProfile { get; set; }
            public BitArray Rights { get; set; }
            public string Username { get; set; }
            public bool AllowWebUse { get; set; }
        }

        #endregion

        #region IOperatorRightsStore

        /// <summary>
        /// The first request for a right loads the profile and decodes that right from
        /// _state.Rights. Later requests for the same right return the memoised RightsDetail.
        /// </summary>
        public IRightsDetail this[UserRights right]
        {
            get
            {
                if (_userRights.ContainsKey(right))
                {
                    return _userRights[right];
                }

                LoadProfileInfo();

                var newRight = new RightsDetail(_state.Rights, right);

                _userRights.Add(right, newRight);

                return newRight;
            }
        }

        /// <summary>
        /// These three members read the claims principal afresh on every access and never touch
        /// _state or the database.
        /// </summary>
        public bool IsAuthenticated => GetIsAuthenticated(_context.HttpContext?.User);

        public bool FromContext => _context?.HttpContext != null;

        public Guid UserId => GetUserId(_context.HttpContext?.User);

        public string Email
        {
            get
            {
                LoadProfileInfo();

                return _state.Email;
            }
        }

        public string Name
        {
            get
            {
                LoadProfileInfo();

                return _state.Name;
            }
        }

        /// <summary>
        /// If the profile row has no user name, the value comes from GetUsername and is written
        /// back to _state. Later reads through this state then skip the lookup.
        /// </summary>
        public string Username
        {
            get
            {
                LoadProfileInfo();

                var username = _state.Username;

                if (string.IsNullOrEmpty(username))
                {
                    username = GetUsername(_context.HttpContext?.User);
                    _state.Username = username;
                }

                return username;
            }
        }

        public string ProfileName
        {
            get
            {
                LoadProfileInfo();

                return _state?.OperatorProfile;
            }
        }

        public int AdminLevel
        {
            get
            {
                LoadProfileInfo();

                return _state.AdminLevel;
            }
        }

        public string ClientId
        {
            get
            {
                // Return the cached value, otherwise load it from the context user claims.
                // Only get the value if from a context (web request)
                if (string.IsNullOrEmpty(_clientId) && FromContext)
                {
                    _clientId = GetClientId(_context.HttpContext?.User);
                }

                // An empty or missing client id is not remembered as found, so the next access
                // inside a request tries the claims again.
                return _clientId;
            }
        }

        public BitArray Rights
        {
            get
            {
                LoadProfileInfo();

                return _state.Rights;
            }
        }

        public bool AllowWebUse
        {
            get
            {
                LoadProfileInfo();

                return _state.AllowWebUse;
            }
        }

        #endregion
    }
}
