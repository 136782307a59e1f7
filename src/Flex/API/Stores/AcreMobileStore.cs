/*
 * Calls a mobile-credential web service configured in the WaveLynx settings section, signing every
 * request with an HMAC-SHA256 JWT sent in a "token" header. MobileConfirm turns a phone number
 * into an MD5 hex identifier, adds the issuer, OEM code and an end-user value read from the
 * product license, and POSTs to the "confirm" endpoint. MobileFetch sends a query, or a default
 * built from the license end user, to "mobilecredentialfetch" with GET. Both reload settings on
 * each call, build a JSON payload, sign it through GetJwtToken and wrap the deserialized reply or
 * any exception in a StoreResult with a localized message.
 */
using AutoMapper;
using FluentValidation;
using Flex.API.DataObjects.Settings;
using Flex.API.Extensions;
using Flex.API.Integrations.Acre;
using Flex.API.Services;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.License;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Liquid;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using IdentityModel.Client;
using MediatR;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO.Abstractions;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using Z.EntityFramework.Plus;

namespace Flex.API.Stores;

public class AcreMobileStore : IAcreMobileStore
{
    private readonly ISettingsService _settings;
    private readonly ISession<AcreMobileStore> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    /// <summary>
    /// Revalidated on every request by GetEndUserFromLicense, so a license change takes effect
    /// without rebuilding the store.
    /// </summary>
    private readonly LicenseProvider<DRARAVANFusion> _licenseProvider;

    public AcreMobileStore
    (
        ISession<AcreMobileStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IOperatorRightsStore operatorRights,
        ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit, ILiquidTemplateRender liquid, ISettingsService settings,
        LicenseProvider<DRARAVANFusion> licenseProvider
    )
    {
        _logger = logger;
        // Sets this session's level to Message, the level both request methods use when logging
        // their input.
        _logger.Level = Level.Message;
        _liquidLocalizer = liquidLocalizer;
        _settings = settings; 
        _licenseProvider = licenseProvider;
    }

    public async Task<StoreResult<CredentialConfirm>> MobileConfirm(string phone)
    {
        _logger.LogString(Level.Message, nameof(phone), phone);
        try
        {
            var settings = await _settings.SettingsAsync();
            // Only this hash is sent, never the phone number itself; the same number always yields
            // the same 32-character identifier.
            var identifier = CreateMd5Hash(phone);
            // An empty string when the license is invalid; the request is still sent with that
            // empty value.
            var enduser = GetEndUserFromLicense();
            var payload = new JObject{
                {"iss", settings.WaveLynx.Issuer},
                {"identifier", identifier},
                {"oemcode", settings.WaveLynx.OemCode},
                {"enduser", enduser}
            };

            // Only the compact encoded form of the token is used, as the header value.
            var jwtObject = GetJwtToken(settings, payload);
            var response = await settings.WaveLynx.CredentialUrl
                .AppendPathSegment("confirm")
                .WithHeader("token", jwtObject.EncodedToken)
                .PostAsync()
                .ReceiveJson<CredentialConfirm>();
            // Flurl throws on a non-success HTTP status or unreadable JSON, so such failures reach
            // the general catch below rather than this return.
            return new StoreResult<CredentialConfirm>(Common.Stores.StoreOperationResult.Success, response);

        }
        catch (SqlException ex)
        {
            // SqlException derives from DbException, so this handler must stay ahead of the
            // DbException one or the compiler rejects the order.
            var exMsg = _liquidLocalizer[Localize.Sql_Error_Occurred_Occurred_During_0_0_1,
                operation => Localize.CredentialsConfirm,
                exception => ex];

            _logger.LogException(exMsg, ex);
            return new StoreResult<CredentialConfirm>(
            Common.Stores.StoreOperationResult.InternalError,
            null, exMsg);
        }
        catch (DbException ex)
        {
            var exMsg = _liquidLocalizer[Localize.Db_Error_Occurred_During_0_0_1,
                operation => Localize.CredentialsConfirm,
                exception => ex];

            _logger.LogException(exMsg, ex);
            return new StoreResult<CredentialConfirm>(
            Common.Stores.StoreOperationResult.InternalError,
            null, exMsg);
        }
        catch (Exception ex)
        {
            var exMsg = _liquidLocalizer[Localize.Error_0_Occurred_During_1, operation => Localize.CredentialsConfirm, exception => ex];

            _logger.LogException(exMsg, ex);
            // Every failure other than a database one, including HTTP errors, is reported as
            // AccessDeniedOrObjectNotExists rather than InternalError.
            return new StoreResult<CredentialConfirm>(
            Common.Stores.StoreOperationResult.AccessDeniedOrObjectNotExists,
            null, exMsg);
        }
    }
    public async Task<StoreResult<List<CredentialFetch>>> MobileFetch(string query = null)
    {
        _logger.LogString(Level.Message, nameof(query), query);
        try
        {
            var settings = await _settings.SettingsAsync();
            var enduser = GetEndUserFromLicense();
            var defaultQuery = String.Empty;
            // With no caller query, Flurl turns the empty string into a query string, e.g. license
            // USID "U1" gives roughly "?eq=eq:true&enduser=U1" with the values URL-encoded; any
            // non-empty query is passed through unchanged.
            defaultQuery = String.IsNullOrEmpty(query) ? defaultQuery.SetQueryParams(new { eq = "eq:true", enduser }) : query;            
            var payload = new JObject{
                {"iss", settings.WaveLynx.Issuer},
                {"query", defaultQuery}
            };

            var jwtObject = GetJwtToken(settings, payload);
            // The query travels inside the signed token, not in the request URL.
            var response = await settings.WaveLynx.CredentialUrl
                .AppendPathSegment("mobilecredentialfetch")
                .WithHeader("token", jwtObject.EncodedToken)
                .GetAsync()
                .ReceiveJson<List<CredentialFetch>>();
            return new StoreResult<List<CredentialFetch>>(Common.Stores.StoreOperationResult.Success, response);

        }
        catch (SqlException ex)
        {
            var exMsg = _liquidLocalizer[Localize.Sql_Error_Occurred_Occurred_During_0_0_1,
                operation => Localize.CredentialsConfirm,
                exception => ex];

            _logger.LogException(exMsg, ex);
            return new StoreResult<List<CredentialFetch>>(
            Common.Stores.StoreOperationResult.InternalError,
            exMsg);
        }
        catch (DbException ex)
        {
            var exMsg = _liquidLocalizer[Localize.Db_Error_Occurred_During_0_0_1,
                operation => Localize.CredentialsConfirm,
                exception => ex];

            _logger.LogException(exMsg, ex);
            return new StoreResult<List<CredentialFetch>>(
            Common.Stores.StoreOperationResult.InternalError,
            exMsg);
        }
        catch (Exception ex)
        {
            var exMsg = _liquidLocalizer[Localize.Error_0_Occurred_During_1, operation => Localize.CredentialsConfirm, exception => ex];

            _logger.LogException(exMsg, ex);
            return new StoreResult<List<CredentialFetch>>(
            Common.Stores.StoreOperationResult.AccessDeniedOrObjectNotExists,
            exMsg);
        }
    }

    /// <summary>
    /// Builds a signed token whose claims are exactly the given payload; the key is the UTF-8 bytes
    /// of SignKey, and Kid goes into the header so the receiver can pick its matching key.
    /// </summary>
    private JsonWebToken GetJwtToken(Settings settings, JObject payload) 
    {
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(settings.WaveLynx.SignKey))
        {
            KeyId = settings.WaveLynx.Kid
        };            
        var creds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);
        var tokenHandler = new JsonWebTokenHandler();
        // The payload is serialized without indentation and signed as one compact JWS string,
        // which is then parsed back so callers can read EncodedToken.
        var accessToken = tokenHandler.CreateToken(payload.ToString(Formatting.None), creds);
        return new JsonWebToken(accessToken);
    }

    /// <summary>
    /// Returns the digest as lowercase hex, two digits per byte, so 16 bytes give 32 characters; a
    /// null input makes GetBytes throw, which the calling method catches.
    /// </summary>
    private static string CreateMd5Hash(string input)
    {
        StringBuilder sb = new StringBuilder();
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hash = md5.ComputeHash(new UTF8Encoding().GetBytes(input));
        foreach (byte b in hash)
        {
            // "x2" pads each byte, e.g. 10 becomes "0a", keeping the output length fixed.
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Validates the license on each call and returns its holder's USID, falling back to SoftKey
    /// when the USID is null or empty; an invalid license gives an empty string.
    /// </summary>
    private string GetEndUserFromLicense() {        
        var enduser = string.Empty;
        _licenseProvider.Validate();
        if (_licenseProvider.Valid)
        {            
            enduser = string.IsNullOrEmpty(_licenseProvider.License.Holder.USID) ? _licenseProvider.License.Holder.SoftKey : _licenseProvider.License.Holder.USID;
        }
        return enduser;
    }
}
