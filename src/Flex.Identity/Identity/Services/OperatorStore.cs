/*
 * Backs ASP.NET Core Identity's user, email and security-stamp stores with DRARAVANOperator rows
 * of DraravanFusionModel, and adds lookups by subject id, user name, email and external login that
 * load each operator's logins, claims, profile and tokens in one query. Operators are identified
 * by UniqueKey as a GUID string, the same value GetUserId reads from the "sub" claim. External
 * sign-ins become operators through the AutoProvision methods, which map incoming claims to short
 * names and fill in a missing name, email, profile name and stamp. Passwords are checked by
 * decrypting the stored value that starts with "OE3". Several setters do nothing, and Create and
 * Delete throw.
 */
using Flex.EntityFrameworkCore;
using IdentityModel;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using PrilaRio.FileSpecification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Flex.Identity.Services
{
    public class OperatorStore : IUserSecurityStampStore<DRARAVANOperator>, IUserStore<DRARAVANOperator>, IDisposable, IUserEmailStore<DRARAVANOperator>
    {
        /// <summary>
        /// Shared by every query and save in this class; the DI scope that created it owns it, not
        /// this store.
        /// </summary>
        private readonly DraravanFusionModel _context;
        public OperatorStore(DraravanFusionModel context, IOptions<IdentityOptions> optionsAccessor)
        {
            _context = context;
            // Falls back to default IdentityOptions when the accessor or its Value is null;
            // nothing else in this class reads Options.
            Options = optionsAccessor?.Value ?? new IdentityOptions();
        }
        public IdentityOptions Options { get; set; }

        public virtual string GetUserId(ClaimsPrincipal principal)
        {
            if (principal == null)
            {
                throw new ArgumentNullException(nameof(principal));
            }

            // Gives null when the principal has no "sub" claim; GetUserAsync then returns a null
            // operator without querying.
            return principal.FindFirstValue("sub");
        }

        public virtual Task<DRARAVANOperator> GetUserAsync(ClaimsPrincipal principal)
        {
            if (principal == null)
            {
                throw new ArgumentNullException(nameof(principal));
            }
            string userId = GetUserId(principal);
            if (userId == null)
            {
                return Task.FromResult<DRARAVANOperator>(null);
            }

            // FindByIdAsync passes no token on to the query, so None changes nothing here.
            return FindByIdAsync(userId, CancellationToken.None);
        }

        public async Task<DRARAVANOperator> FindBySubjectId(string subjectId)
        {
            // Throws FormatException for text that is not a GUID and ArgumentNullException for
            // null, so FindByIdAsync and GetUserAsync throw for such ids instead of returning
            // null.
            var operatorId = new Guid(subjectId);
            // Logins, claims, profile and tokens come back in the same query, so GetEmailAsync can
            // read Claims later; null when no UniqueKey matches.
            return await _context.DRARAVANOperators.Include(p => p.ExternalLogins).Include(p => p.Claims).Include(p => p.Profile).Include(p=>p.Tokens).FirstOrDefaultAsync(x => x.UniqueKey == operatorId);
        }

        public async Task<DRARAVANOperator> FindByUsername(string username)
        {
            // Compared in SQL with OperatorUserName exactly as passed, so case sensitivity follows
            // the database's comparison.
            return await _context.DRARAVANOperators.Include(p => p.ExternalLogins).Include(p => p.Claims).Include(p => p.Profile)
                                                .Include(p => p.Tokens)
                                                .FirstOrDefaultAsync(x => x.OperatorUserName == username);
        }

        public async Task<DRARAVANOperator> FindByEmail(string email, bool includeClaims)
        {
            // With includeClaims true an operator also matches when any of its claims is an
            // "email" claim with this value; when several operators match, only one is returned.
            return await _context.DRARAVANOperators.Include(p => p.ExternalLogins).Include(p => p.Claims).Include(p => p.Profile)
                                              .Include(p => p.Tokens)
                                              .FirstOrDefaultAsync(p => p.Email == email || (includeClaims && p.Claims.Any(c => c.ClaimType == $"email" && c.ClaimValue == email)));
        }

        public async Task<DRARAVANOperator> FindByExternalProvider(string provider, string subjectId)
        {
            // Provider and subject id must both match; gives null without a login row, and the
            // operator's claims and logins are not included in this query.
            var providerLogin = await _context.FlexV2ProviderLogins.Include(p => p.OperatorRecord).FirstOrDefaultAsync(p => p.LoginProvider == provider && p.SubjectId == subjectId);
            return providerLogin?.OperatorRecord;
        }

        public async Task<DRARAVANOperator> AutoProvisionUser(string provider, string subjectId, List<Claim> claims)
        {
            // Builds an enabled operator with zeroed counters, no lockout, level 1 (Internal in
            // OperatorProfileLevel) and a random password: a 16-byte Base64Url id, encrypted and
            // prefixed with "OE3" in the form ValidateCredentials expects.
            var user = new DRARAVANOperator
            {
                UniqueKey = Guid.NewGuid(),
                OperatorPassword = $"OE3{OOFile.DraravanStringEncrypt(CryptoRandom.CreateUniqueId(16, CryptoRandom.OutputFormat.Base64Url))}",
                SecurityStamp = Guid.NewGuid().ToString(),
                OperatorProfileLevel = 1,
                OperatorCRC = 0,
                OperatorFileCheck = false,
                OperatorLockout = false,
                OperatorLockedOut = false,
                OperatorAttempts = 0,
                OperatorLockoutHours = 0,
                OperatorLogonLimit = 0,
                OperatorLogonDays = 0,
                OperatorFailedLogons = 0,
                OperatorLogons = 0,
                OperatorCreationDate = DateTime.Now,
                OperatorLastLogon = DateTime.Now,
                OperatorSettingsInDB = 0,
                OperatorEnabled = 1,
                OperatorAllowWebUse = 0,
                PasswordResetDate = DateTime.Now,
                ForceChangePw = false
            };

            // The inner overload saves before this operator is added to the context, so the Add
            // and save below are what store it with the claims and login attached to it.
            var result = await AutoProvisionUser(user, provider, subjectId, claims);

            _context.Add(user);
            await _context.SaveChangesAsync();

            return result;
        }
        /// <summary>
        /// Same as the overload above but for an operator the caller has already filled; a blank
        /// name, email, profile name or stamp is still completed from the claims and settings.
        /// </summary>
        public async Task<DRARAVANOperator> AutoProvisionNewUser(DRARAVANOperator user, string provider, string subjectId, List<Claim> claims)
        {
            var result = await AutoProvisionUser(user, provider, subjectId, claims);

            _context.Add(user);
            await _context.SaveChangesAsync();

            return result;
        }

        /// <summary>
        /// Links the operator to one external login and replaces its claims with the mapped ones;
        /// it never adds the operator to the context, so for a new operator the caller must add and
        /// save it.
        /// </summary>
        public async Task<DRARAVANOperator> AutoProvisionUser(DRARAVANOperator user, string provider, string subjectId, List<Claim> claims)
        {
            // Each mapped claim below points at this login through Provider, tying it to the
            // sign-in it came from.
            var externalLogin = new FlexV2ProviderLogin { LoginProvider = provider, SubjectId = subjectId };
            var idClaims = new List<FlexV2OperatorClaim>();
            foreach (var claim in claims)
            {
                // The long Name type is checked first, so it becomes "name" instead of what the
                // outbound map would give; other types are shortened through the JWT outbound map
                // (ClaimTypes.Email becomes "email") and unknown types are kept unchanged.
                if (claim.Type == System.Security.Claims.ClaimTypes.Name)
                {
                    idClaims.Add(new FlexV2OperatorClaim { ClaimType = "name", ClaimValue = claim.Value, Provider = externalLogin });
                }
                else
                {
                    if (System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler.DefaultOutboundClaimTypeMap.ContainsKey(claim.Type))
                    {
                        idClaims.Add(new FlexV2OperatorClaim { ClaimType = System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler.DefaultOutboundClaimTypeMap[claim.Type], ClaimValue = claim.Value, Provider = externalLogin });
                    }
                    else
                    {
                        idClaims.Add(new FlexV2OperatorClaim { ClaimType = claim.Type, ClaimValue = claim.Value, Provider = externalLogin });
                    }
                }
            }


            // add claim id "name" from GivenName and/or FamilyName when available
            if (idClaims.All(p => p.ClaimType != "name"))
            {
                // Each part is read from either listed type; given "Ada" and family "Lovelace"
                // give the name "Ada Lovelace", and either one alone is used as it is.
                var first = idClaims.FirstOrDefault(p => p.ClaimType == "given_name" || p.ClaimType == "urn:oid:2.5.4.42")?.ClaimValue;
                var last = idClaims.FirstOrDefault(p => p.ClaimType == "family_name" || p.ClaimType == "urn:oid:2.5.4.4")?.ClaimValue;
                if (first != null && last != null)
                {
                    idClaims.Add(new FlexV2OperatorClaim { ClaimType = "name", ClaimValue = first + " " + last, Provider = externalLogin });
                }
                else if (first != null)
                {
                    idClaims.Add(new FlexV2OperatorClaim { ClaimType = "name", ClaimValue = first, Provider = externalLogin });
                }
                else if (last != null)
                {
                    idClaims.Add(new FlexV2OperatorClaim { ClaimType = "name", ClaimValue = last, Provider = externalLogin });
                }
            }


            if (String.IsNullOrEmpty(user.Name))
            {
                // Takes the first "name" claim or the other listed type, else the subject id, so
                // an operator from a provider that sends no name still gets a non-empty Name.
                var name = idClaims.FirstOrDefault(p => p.ClaimType == "name" || p.ClaimType == "urn:oid:2.16.840.1.113730.3.1.241")?.ClaimValue ?? subjectId;

                user.Name = name;
            }
            if (String.IsNullOrEmpty(user.Email))
            {
                // The first claim of any of the four listed email types; Email becomes null when
                // the provider sends none of them.
                user.Email = idClaims.FirstOrDefault(p =>
                            p.ClaimType == "email" ||
                            p.ClaimType == "urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress" ||
                            p.ClaimType == "urn:oid:0.9.2342.19200300.100.1.3" ||
                            p.ClaimType == "urn:oid:1.3.6.1.4.1.5923.1.1.1.6"
                            )?.ClaimValue;
            }
            if (String.IsNullOrEmpty(user.OperatorProfileName))
            {
                // The default profile name comes from the untracked settings row of station
                // "GlobalDRARAVAN" named "Flex.Identity.DefaultProfile"; without that row the
                // profile name stays empty.
                var stngDftProfile = _context.DRARAVANSettings.AsNoTracking().FirstOrDefault(p => p.StationName == "GlobalDRARAVAN" && p.SettingName == "Flex.Identity.DefaultProfile");
                if (stngDftProfile != null)
                {
                    user.OperatorProfileName = stngDftProfile.StringSetting1;
                }
            }
            if (String.IsNullOrEmpty(user.SecurityStamp))
            {
                // The first AutoProvisionUser overload already sets a stamp, so this only matters
                // for operators passed in through AutoProvisionNewUser without one.
                user.SecurityStamp = Guid.NewGuid().ToString();
            }

            // Replaces any claims already on the operator, while the login is appended to its
            // existing ExternalLogins.
            user.Claims = idClaims;
            user.ExternalLogins.Add(externalLogin);

            // Persists the changes when the operator is already tracked by this context; an
            // operator not yet added is not stored by this save.
            await _context.SaveChangesAsync();

            return user;
        }

        public async Task<bool> ValidateCredentials(string username, string password)
        {
            // An unknown user name gives false rather than an error.
            var user = await FindByUsername(username);
            if (user == null)
            {
                return false;
            }

            // A null password, or one stored in any form other than "OE3" plus encrypted text,
            // always fails.
            if (user.OperatorPassword == null || !user.OperatorPassword.StartsWith("OE3"))
            {
                return false;
            }

            // Decrypts the part after the prefix with OOFile, then compares it ordinally, so case
            // counts, with the given password.
            var operatorPassword = OOFile.DraravanStringDecrypt(user.OperatorPassword.Substring(3));

            return (String.Equals(operatorPassword, password, StringComparison.Ordinal));
        }

        public async Task<bool> IsDuplicateUsername(string username)
        {
            // Checks only OperatorUserName, using the same database comparison as FindByUsername.
            return await _context.DRARAVANOperators.AnyAsync(p => p.OperatorUserName == username);
        }
        public async Task<bool> IsDuplicateEmail(string email)
        {
            // True when the address is an operator's Email or the value of any of its "email"
            // claims, the same rule FindByEmail uses with includeClaims true.
            return await _context.DRARAVANOperators.AnyAsync(p => p.Email == email || p.Claims.Any(c => c.ClaimType == $"email" && c.ClaimValue == email));
        }
        /// <summary>
        /// Empty because _context belongs to the DI scope; disposing it here would end it for other
        /// services of that scope.
        /// </summary>
        public void Dispose() { }

        public Task<string> GetUserIdAsync(DRARAVANOperator user, CancellationToken cancellationToken)
        {
            // Uses the default GUID string form, which FindBySubjectId parses back.
            var value = user.UniqueKey.ToString();
            return Task.FromResult(value);
        }

        public Task<string> GetUserNameAsync(DRARAVANOperator user, CancellationToken cancellationToken)
        {
            var name = user.OperatorUserName;
            return Task.FromResult(name);
        }

        public Task SetUserNameAsync(DRARAVANOperator user, string userName, CancellationToken cancellationToken)
        {
            // Ignored: user names are not changed through Identity.
            return Task.CompletedTask;
        }

        public Task<string> GetNormalizedUserNameAsync(DRARAVANOperator user, CancellationToken cancellationToken)
        {
            // Upper-cased with the current culture; null when the operator has no user name.
            var name = user.OperatorUserName?.ToUpper();
            return Task.FromResult(name);
        }

        public Task SetNormalizedUserNameAsync(DRARAVANOperator user, string normalizedName, CancellationToken cancellationToken)
        {
            // Ignored; the normalized name is computed on each read, not stored.
            return Task.CompletedTask;
        }

        public Task<IdentityResult> CreateAsync(DRARAVANOperator user, CancellationToken cancellationToken)
        {
            // Operators cannot be created through Identity; the AutoProvision methods add them
            // instead.
            throw new NotSupportedException();
        }

        public async Task<IdentityResult> UpdateAsync(DRARAVANOperator user, CancellationToken cancellationToken)
        {
            // Saves every change the shared context tracks, not only this operator's, and reports
            // success; a failing save throws rather than returning a failed result.
            await _context.SaveChangesAsync(cancellationToken);
            return IdentityResult.Success;
        }

        public Task<IdentityResult> DeleteAsync(DRARAVANOperator user, CancellationToken cancellationToken)
        {
            // Deleting operators through Identity is not supported.
            throw new NotSupportedException();
        }

        public async Task<DRARAVANOperator> FindByIdAsync(string userId, CancellationToken cancellationToken)
        {
            // The token is ignored, and the id must be a GUID string, as FindBySubjectId requires.
            return await FindBySubjectId(userId);
        }

        public async Task<DRARAVANOperator> FindByNameAsync(string normalizedUserName, CancellationToken cancellationToken)
        {
            // Identity passes its normalized name, which is matched as given against
            // OperatorUserName.
            return await FindByUsername(normalizedUserName);
        }

        public Task SetSecurityStampAsync(DRARAVANOperator user, string stamp, CancellationToken cancellationToken)
        {
            // Only sets the property; it is stored by UpdateAsync or another save.
            user.SecurityStamp = stamp;
            return Task.CompletedTask;
        }

        public Task<string> GetSecurityStampAsync(DRARAVANOperator user, CancellationToken cancellationToken)
        {
            var stamp = user.SecurityStamp;
            return Task.FromResult(stamp);
        }

        public Task SetEmailAsync(DRARAVANOperator user, string email, CancellationToken cancellationToken)
        {
            user.Email = email;
            return Task.CompletedTask;
        }

        public Task<string> GetEmailAsync(DRARAVANOperator user, CancellationToken cancellationToken)
        {
            // Prefers the Email column, else the first "email" claim, which needs Claims loaded as
            // the Find methods here do.
            if (!string.IsNullOrEmpty(user.Email))
            {
                return Task.FromResult(user.Email);
            }
            var claim = user.Claims.FirstOrDefault(p => p.ClaimType == "email");
            return Task.FromResult(claim?.ClaimValue);
        }

        public Task<bool> GetEmailConfirmedAsync(DRARAVANOperator user, CancellationToken cancellationToken)
        {
            // Every address counts as confirmed; SetEmailConfirmedAsync below ignores its value.
            return Task.FromResult(true);
        }

        public Task SetEmailConfirmedAsync(DRARAVANOperator user, bool confirmed, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public async Task<DRARAVANOperator> FindByEmailAsync(string normalizedEmail, CancellationToken cancellationToken)
        {
            // The normalized address is compared as given, also against email claims.
            return await FindByEmail(normalizedEmail, true);
        }

        public async Task<string> GetNormalizedEmailAsync(DRARAVANOperator user, CancellationToken cancellationToken)
        {
            var email = await GetEmailAsync(user, cancellationToken);
            // Upper-cased with the current culture, including the claim fallback of GetEmailAsync;
            // null when the operator has no email.
            return email?.ToUpper();
        }

        public Task SetNormalizedEmailAsync(DRARAVANOperator user, string normalizedEmail, CancellationToken cancellationToken)
        {
            // Ignored; the normalized email is computed on each read.
            return Task.CompletedTask;
        }
    }
}
