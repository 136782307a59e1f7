/*
 * Exposes two GET endpoints for mobile credentials, each of which hands its input to the injected
 * store and turns the store's result into the HTTP response. Every call runs inside a tracked
 * logging scope, and any exception is logged and converted into a JSend internal server error
 * whose message is localized and carries the credential record type, the caller's input and the
 * exception. Model validation applies to both actions through the class attribute. The confirm
 * endpoint also runs a credential preprocessing rule before it reaches the store.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Flex.API.DataObjects.Preprocessors;
using Flex.API.Integrations.Acre;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Mvc;
using Flex.API.Hubs.Clients;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flex.API.Controllers
{
  /// <summary>
  /// 
  /// </summary>
  [AutoAuthorize]
  [ApiController]
  [Route("api/v2")]
  [Produces("application/json")]
  [ValidateModel]
  public class AcreMobileController : BroadcastController<IAcreMobileHubClient>
  {
    private readonly IAcreMobileStore _store;
    private readonly ISession<AcreMobileController> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    
    /// <summary>
    /// 
    /// </summary>
    /// <param name="store"></param>
    /// <param name="logger"></param>
    /// <param name="liquidLocalizer"></param>
    public AcreMobileController(IAcreMobileStore store, ISession<AcreMobileController> logger, ILiquidStringLocalizer liquidLocalizer)
    {
      _store = store;
      _logger = logger;
      _logger.Level = Level.Message;
      _liquidLocalizer = liquidLocalizer;
    }
    
    /// <summary>
    /// Retrieves mobile credential data matching the given query.
    /// </summary>
    /// <param name="query">Query containing the search parameters</param>
    /// <returns>List of CredentialFetch object</returns>
    [FlexAudit(AuditArea.MobileCredential, AuditAction.Fetch, true)]
    [HttpGet("acremobile/credentials", Name = "MobileFetch")]
    public async Task<ActionResult<List<CredentialFetch>>> MobileFetch([FromQuery]string query)
    {
      // Disposing the tracker at the end of the using block closes the method scope in the log,
      // whether the action returns normally or through the catch.
      using (_logger.TrackMethod())
      {
        try
        {
          // The store's result is awaited first, so a failure inside the store surfaces here as an
          // exception and is caught below instead of reaching the client unhandled.
          return CreateHttpResult(await _store.MobileFetch(query));
        }
        catch (System.Exception ex)
        {
          _logger.LogException(ex);
          // The raw query string is passed into the message parameters, so the localized error
          // text can show what the caller searched for.
          return JSendInternalServerError(ex, _liquidLocalizer[Localize.L_ERRUS, recordType => Localize.Credential, param => new { query = query }, exception => ex]);
        }
      }
    }
    /// <summary>
    /// Confirms the mobile credential associated with a phone number.
    /// </summary>
    /// <param name="phoneNumber">Phone number of cardholder requesting credential</param>
    /// <returns>CredentialConfirm object</returns>
    [FlexAudit(AuditArea.MobileCredential, AuditAction.Fetch, true)]
    [HttpGet("acremobile/confirm/phone/{phoneNumber}", Name = "MobileConfirm")]
    [Preprocess(Rule= typeof(CredentialPreprocess), Method = nameof(CredentialPreprocess.OnMobileConfirm))]
    public async Task<ActionResult<CredentialConfirm>> MobileConfirm([Required]string phoneNumber)
    {
      using (_logger.TrackMethod())
      {
        try
        {
          // The phone number arrives from the route segment and has passed the preprocessing rule
          // named in the attribute before the store sees it.
          return CreateHttpResult(await _store.MobileConfirm(phoneNumber));
        }
        catch (System.Exception ex)
        {
          _logger.LogException(ex);
          // The phone number is passed to the message as its source parameter, unlike the fetch
          // action, which passes a query.
          return JSendInternalServerError(ex, _liquidLocalizer[Localize.L_ERRUS, recordType => Localize.Credential, param => new { source = phoneNumber }, exception => ex]);
        }
      }
    }
  }
}
