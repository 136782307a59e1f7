using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Preprocessors;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Mvc;
using Flex.Common.Stores;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Flex.API.Controllers
{
    /// <summary>
    /// Every action inherits the model validation, authorization and JSON output declared here. An
    /// invalid body is rejected before any action code runs, so the store calls below never see a
    /// model that failed validation.
    /// </summary>
    [ApiController]
    [Route("api/v2")]
    [Produces("application/json")]
    [ValidateModel]
    [AutoAuthorize]
    public class CompanyController : BroadcastController<ICompanyHubClient>
    {
        private readonly ICompanyStore _store;
        private readonly ISession<CompanyController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        /// <summary>
        /// The store, logger and localizer arrive through dependency injection. The controller only
        /// reads them and never disposes them, so their lifetimes belong to the container.
        /// </summary>
        public CompanyController(ICompanyStore store, ISession<CompanyController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
            // Raising the session level to Message on each construction makes sure that the
            // TrackMethod calls below, which log at Message, are recorded for every request this
            // controller handles.
            _logger.Level = Level.Message;
        }

        /// <summary>
        ///     Returns a count of how many companies are in the system.
        /// </summary>
        /// <remarks>
        ///    
        ///        {
        ///             "data": 2,
        ///             "code": 200,
        ///             "message": "",
        ///             "links": {
        ///                 "self": "http://localhost/api/v2/companies/count"
        ///             }
        ///         }
        ///
        ///    
        ///
        ///  ### Valid where fields:
        ///
        /// * LegalEntityName
        /// * ContractEndDate
        /// * Active
        /// * MinimumCharge
        /// * MinimumChargeCurrencyId.Name**
        /// * MinimumChargeCurrencyId.Description**
        /// * MinimumChargeCurrencyId
        /// * PaymentSchannelId.Name**
        /// * PaymentSchannelId.Local
        /// * PaymentSchannelId.Remote**
        /// * PaymentSchannelId.Description**
        /// * PaymentSchannelId.Priority**
        /// * PaymentSchannelId**
        /// * PaymentSchannelId.PaymentGateway**
        /// * HomeAddress.AddressType**
        /// * HomeAddress.AddressOne**
        /// * HomeAddress.AddressTwo**
        /// * HomeAddress.AddressThree**
        /// * HomeAddress.City**
        /// * HomeAddress.PostalCode**
        /// * HomeAddress.Country.Iso2**
        /// * HomeAddress.Country.Iso3**
        /// * HomeAddress.Country.FIPSCode**
        /// * HomeAddress.Country.Name**
        /// * HomeAddress.Country.NumericCode**
        /// * HomeAddress.Country**
        /// * HomeAddress
        /// * NotificationsEmail.EmailType**
        /// * NotificationsEmail.Subject**
        /// * NotificationsEmail.BodyPath**
        /// * NotificationsEmail.Enabled**
        /// * NotificationsEmail
        /// * OnSite.AddressType**
        /// * OnSite.AddressOne**
        /// * OnSite.AddressTwo**
        /// * OnSite.AddressThree**
        /// * OnSite.City**
        /// * OnSite.PostalCode**
        /// * OnSite.Country.Iso2**
        /// * OnSite.Country.Iso3**
        /// * OnSite.Country.FIPSCode**
        /// * OnSite.Country.Name**
        /// * OnSite.Country.NumericCode**
        /// * OnSite.Country**
        /// * OnSite
        /// * TimeZone
        /// * TimeZoneId.Name**
        /// * TimeZoneId.Active**
        /// * TimeZoneId.ExternalDesignator**
        /// * TimeZoneId.Order**
        /// * TimeZoneId.TimezoneSupporterId**
        /// * TimeZoneId.SupportsGtz**
        /// * TimeZoneId
        /// 
        /// </remarks>
        /// <param name="where"></param>
        /// <response code="200">Body contains the count.</response>
        [HttpGet("companies/count")]
        public async Task<ActionResult<int>> CountAsync([FromQuery]string where = null)
        {
            // TrackMethod logs method entry here and method exit when the using block ends. It
            // stays open across the try and catch so that the failure path is tracked too.
            using (_logger.TrackMethod(Level.Message, this, "CountAsync"))
            {
                try
                {
                    // The where filter is passed to the store untouched. A null filter counts
                    // every company.
                    var result =  await _store.CountAsync(where);
                    // CreateHttpResult wraps the count in the JSend envelope with a 200 code.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // The exception is logged before the message is built, so the failure is
                    // recorded even if localization itself throws.
                    _logger.LogException(ex);
                    //500 with JSend body
                    var message = _liquidLocalizer[Localize.CountInternalServerError,
                        //labels needed for liquid variables, no prefix needed
                        recordType => Localize.company,
                        exception => ex];
                    //return 500
                    return JSendInternalServerError(ex, message);
                }
            }
        }

        /// <summary>
        ///     Returns a count of how many cardholders are found in a company.
        /// </summary>
        /// <remarks>
        ///    
        ///        {
        ///             "data": 3,
        ///             "code": 200,
        ///             "message": "",
        ///             "links": {
        ///                 "self": "http://localhost/api/v2/company/1284/cardholders",
        ///                 "company": "http://localhost/api/v2/company/1284"
        ///             }
        ///         }
        ///     
        /// </remarks>
        /// <param name="companyId"></param>
        /// <response code="200">Body contains the count.</response>
        [HttpGet("company/{companyId:int}/cardholders")]
        public async Task<ActionResult<int>> CardholderCountAsync(int companyId)
        {
            // Tracking wraps both the success and failure paths.
            using (_logger.TrackMethod(Level.Message, this, "CardholderCountAsync"))
            {
                try
                {
                    // The route constraint guarantees an integer id. A company with no cardholders
                    // gives a count of 0 rather than an error.
                    var result = await _store.CardholderCountAsync(companyId);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // The exception is logged first so the failure is captured before any
                    // localization work.
                    _logger.LogException(ex);
                    //500 with JSend body
                    var message = _liquidLocalizer[Localize.CountInternalServerError,
                        //labels needed for liquid variables, no prefix needed
                        recordType => Localize.cardholder,
                        param => new {
                            companyId = companyId
                        },
                        exception => ex];
                    //return 500
                    return JSendInternalServerError(ex, message);
                }
            }
        }

        /// <summary>
        /// List all companies
        /// </summary>
        /// <remarks>
        /// Returns zero or more companies based on the parameters given.
        /// The `orderBy` parameter defaults to UniqueId ascending.
        /// 
        ///    
        ///        {
        ///           "data": [
        ///             {
        ///               "uniqueId": 3616,
        ///               "legalEntityName": "Name2332349296",
        ///               "contractEndDate": null,
        ///               "active": true,
        ///               "minimumCharge": 0,
        ///               "minimumChargeCurrencyId": null,
        ///               "paymentSchannelId": null,
        ///               "homeAddress": null,
        ///               "notificationsEmail": null,
        ///               "onSite": null,
        ///               "timeZone": null,
        ///               "timeZoneId": null,
        ///               "lookup": [
        ///                 {
        ///                   "type": "default",
        ///                   "rel": "edit",
        ///                   "href": "http://localhost/api/v2/company/3616"
        ///                 },
        ///                 {
        ///                   "type": "default",
        ///                   "rel": "cardholders",
        ///                   "href": "http://localhost/api/v2/company/3616/cardholders"
        ///                 },
        ///                 {
        ///                   "type": "compact",
        ///                   "rel": "alt",
        ///                   "href": "http://localhost/api/v2/company/3616?size=compact"
        ///                 },
        ///                 {
        ///                   "type": "full",
        ///                   "rel": "alt",
        ///                   "href": "http://localhost/api/v2/company/3616?size=full"
        ///                 }
        ///               ]
        ///             }
        ///           ],
        ///        "code": 200,
        ///        "message": "",
        ///        "links": {
        ///          "self": "http://localhost/api/v2/companies?page=1&page-size=1",
        ///          "previous": "http://localhost/api/v2/companies?page=1&page-size=1",
        ///          "next": "http://localhost/api/v2/companies?page=3&page-size=1",
        ///          "template": "http://localhost/api/v2/companies?page{page}page-size{page-size}",
        ///          "first": "http://localhost/api/v2/companies?page=1&page-size=1",
        ///          "last": "http://localhost/api/v2/companies?page=15&page-size=1",
        ///          "current": {
        ///            "page": 2,
        ///            "pageSize": 1,
        ///            "totalItems": 25,
        ///            "totalPages": 25
        ///          }
        ///        }
        ///      }
        /// 
        /// ### Valid where fields:
        ///
        /// * LegalEntityName
        /// * ContractEndDate
        /// * Active
        /// * MinimumCharge
        /// * MinimumChargeCurrencyId.Name**
        /// * MinimumChargeCurrencyId.Description**
        /// * MinimumChargeCurrencyId
        /// * PaymentSchannelId.Name**
        /// * PaymentSchannelId.Local
        /// * PaymentSchannelId.Remote**
        /// * PaymentSchannelId.Description**
        /// * PaymentSchannelId.Priority**
        /// * PaymentSchannelId**
        /// * PaymentSchannelId.PaymentGateway**
        /// * HomeAddress.AddressType**
        /// * HomeAddress.AddressOne**
        /// * HomeAddress.AddressTwo**
        /// * HomeAddress.AddressThree**
        /// * HomeAddress.City**
        /// * HomeAddress.PostalCode**
        /// * HomeAddress.Country.Iso2**
        /// * HomeAddress.Country.Iso3**
        /// * HomeAddress.Country.FIPSCode**
        /// * HomeAddress.Country.Name**
        /// * HomeAddress.Country.NumericCode**
        /// * HomeAddress.Country**
        /// * HomeAddress
        /// * NotificationsEmail.EmailType**
        /// * NotificationsEmail.Subject**
        /// * NotificationsEmail.BodyPath**
        /// * NotificationsEmail.Enabled**
        /// * NotificationsEmail
        /// * OnSite.AddressType**
        /// * OnSite.AddressOne**
        /// * OnSite.AddressTwo**
        /// * OnSite.AddressThree**
        /// * OnSite.City**
        /// * OnSite.PostalCode**
        /// * OnSite.Country.Iso2**
        /// * OnSite.Country.Iso3**
        /// * OnSite.Country.FIPSCode**
        /// * OnSite.Country.Name**
        /// * OnSite.Country.NumericCode**
        /// * OnSite.Country**
        /// * OnSite
        /// * TimeZone
        /// * TimeZoneId.Name**
        /// * TimeZoneId.Active**
        /// * TimeZoneId.ExternalDesignator**
        /// * TimeZoneId.Order**
        /// * TimeZoneId.TimezoneSupporterId**
        /// * TimeZoneId.SupportsGtz**
        /// * TimeZoneId
        /// 
        /// </remarks>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="where"></param>
        /// <param name="orderBy"></param>
        /// <response code="200">Body contains zero or more companies and its approiate navigation links.</response>
        [HttpGet("companies", Name="companyGetPaged")]
        [FlexAudit(AuditArea.Company, AuditAction.Lookup, true)]
        public async Task<ActionResult<IEnumerable<Company>>> GetAsync([FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery]string orderBy = null)
        {
            // Tracking wraps both the success and failure paths. The name matches that of the
            // single-company lookup, so the two overloads share one log label.
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    // GetAll returns a deferred query. Errors in the where or orderBy expressions
                    // may surface only when the query is enumerated. Enumeration occurs inside the
                    // try block, so those errors still become a 500 response.
                    var query = _store.GetAll(where,orderBy);
                    // The page parameter defaults to 1, so a plain request is paged at ten items.
                    // Only when the bound value is null is the full filtered list returned without
                    // paging metadata.
                    if (!page.HasValue)
                    {
                        // With no page, every matching company is loaded at once. The response has
                        // no paging links.
                        var list = await query.ToListAsync();
                        return JSendOk(list);
                    }
                    // The route name must match the Name on this action's HttpGet attribute. The
                    // where and orderBy values go into the link base so the paging links repeat
                    // the caller's filter and sort. For example, page 2 with pageSize 1 over 25
                    // matching rows yields links to pages 1 and 3 and a current block showing
                    // totalItems 25.
                    var result = await CreatePagedResultsAsync(query, page.Value, pageSize, Url.Link("companyGetPaged", new { @where, orderBy }));
                    return JSendPaged(result);
                }
                catch (Exception ex)
                {
                    // The exception is logged first. The localized message below echoes every
                    // query argument so the failing request can be reproduced.
                    _logger.LogException(ex);
                    //500 with JSend body
                    var message = _liquidLocalizer[Localize.InternalServerError,
                        //labels needed for liquid variables, no prefix needed
                        recordType => Localize.company,
                        param => new { page = page, pageSize = pageSize, where = where, orderBy = orderBy},
                        exception => ex];
                    //return 500
                    return JSendInternalServerError(ex, message);
                }
            }
        }

        /// <summary>
        ///     Lookup a company
        /// </summary>
        /// <remarks>
        /// 
        ///         {
        ///           "data": {
        ///             "uniqueId": 3616,
        ///             "legalEntityName": "Name1964005228",
        ///             "contractEndDate": null,
        ///             "active": true,
        ///             "minimumCharge": 0,
        ///             "minimumChargeCurrencyId": null,
        ///             "paymentSchannelId": null,
        ///             "homeAddress": null,
        ///             "notificationsEmail": null,
        ///             "onSite": null,
        ///             "timeZone": null,
        ///             "timeZoneId": null,
        ///             "lookup": [
        ///               {
        ///                 "type": "default",
        ///                 "rel": "edit",
        ///                 "href": "http://localhost/api/v2/company/3616"
        ///               },
        ///               {
        ///                 "type": "default",
        ///                 "rel": "cardholders",
        ///                 "href": "http://localhost/api/v2/company/3616/cardholders"
        ///               },
        ///               {
        ///                 "type": "compact",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3616?size=compact"
        ///               },
        ///               {
        ///                 "type": "full",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3616?size=full"
        ///               }
        ///             ]
        ///           },
        ///           "code": 200,
        ///           "message": "",
        ///           "links": {
        ///             "self": "http://localhost/api/v2/company/3616",
        ///             "cardholders": "http://localhost/api/v2/company/3616/cardholders",
        ///             "edit": "http://localhost/api/v2/company/3616",
        ///             "alt": [
        ///               {
        ///                 "type": "compact",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3616?size=compact"
        ///               },
        ///               {
        ///                 "type": "full",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3616?size=full"
        ///               }
        ///             ]
        ///           }
        ///        }
        /// 
        ///          
        /// </remarks>
        /// <param name="uniqueId"></param>
        /// <response code="200">Body contains the requested company.</response>
        [HttpGet("company/{uniqueId:int}", Name="CompanyGet")]
        [FlexAudit(AuditArea.Company, AuditAction.Lookup, true)]
        public async Task<ActionResult<Company>> GetAsync(int uniqueId)
        {
            // This shares its tracking label with the paged list action of the same name.
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    // The store result decides whether the response is 200 with the company or a
                    // not-found status. Exceptions alone lead to 500.
                    var result = await _store.LookupAsync(uniqueId);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // The exception is logged before the error message is formatted.
                    _logger.LogException(ex);
                    //500 with JSend body
                    var message = _liquidLocalizer[Localize.InternalServerError,
                        //labels needed for liquid variables, no prefix needed
                        recordType => Localize.company,
                        param => new { uniqueId = uniqueId },
                        exception => ex];
                    //return 500
                    return JSendInternalServerError(ex, message);
                }
            }
        }

        /// <summary>
        ///     Add a company
        /// </summary>
        /// <remarks>
        /// A new company may only have the top-level addresses defined
        /// else the address will belong to the latest company with the
        /// same address id.
        ///  
        ///  e.g. Using an institution's addressId for a company will
        ///  move that address to that new company.
        /// 
        ///    
        /// Only HomeAddressId, NotificationsEmailId, OnSiteId, TimeZone, TimeZoneId, PaymentSchannelId are valid reference assignments.
        /// 
        /// **Response body**
        /// 
        /// 
        ///         {
        ///           "data": {
        ///             "uniqueId": 3612,
        ///             "legalEntityName": "Name3085297763",
        ///             "contractEndDate": null,
        ///             "active": true,
        ///             "minimumCharge": 0,
        ///             "minimumChargeCurrencyId": null,
        ///             "paymentSchannelId": null,
        ///             "homeAddress": null,
        ///             "notificationsEmail": null,
        ///             "onSite": null,
        ///             "timeZone": null,
        ///             "timeZoneId": null,
        ///             "lookup": [
        ///               {
        ///                 "type": "default",
        ///                 "rel": "edit",
        ///                 "href": "http://localhost/api/v2/company/3612"
        ///               },
        ///               {
        ///                 "type": "default",
        ///                 "rel": "cardholders",
        ///                 "href": "http://localhost/api/v2/company/3612/cardholders"
        ///               },
        ///               {
        ///                 "type": "compact",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3612?size=compact"
        ///               },
        ///               {
        ///                 "type": "full",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3612?size=full"
        ///               }
        ///             ]
        ///           },
        ///           "code": 200,
        ///           "message": "",
        ///           "links": {
        ///             "self": "http://localhost/api/v2/company/3612",
        ///             "company": "http://localhost/api/v2/company/3612"
        ///           }
        ///         }
        ///         
        ///         
        ///
        /// 
        /// </remarks>
        /// <param name="company"></param>
        /// <response code="200">Body contains the requested company.</response>
        [HttpPost("company")]
        [FlexAudit(AuditArea.Company, AuditAction.Insert)]
        [ConsumesJson]
        public async Task<ActionResult<Company>> PostAsync([FromBody][Required]Company company)
        {
            // Tracking wraps the insert, the notification and the error handling.
            using (_logger.TrackMethod(Level.Message, this, "PostAsync"))
            {
                try
                {
                    var result = await _store.InsertAsync(company);
                    // Any non-Ok store result, such as a validation or conflict outcome, is
                    // returned as is. Clients are never notified of an insert that did not happen,
                    // and no self link is built for a record that has no UniqueId.
                    if (result != StoreOperationResult.Ok)
                        return CreateHttpResult(result);
                    // The self link is built from the UniqueId the store assigned, not from the
                    // request body. This is why the link can only be formed after a successful
                    // insert.
                    var self = Url.Link("CompanyGet", new { uniqueId = result.ReturnValue.UniqueId });

                    // Connected clients are notified only after the insert has succeeded, and
                    // before the response is sent. If the notification throws, the catch below
                    // answers 500 even though the company was already saved.
                    await NotifyAllAsync(_ => _.OnCompanyAsync(NotificationState.Added, result.ReturnValue));
                    // This overload attaches the self link so that the created company's location
                    // appears in the response links.
                    return CreateHttpResult(result, self);
                }
                catch (Exception ex)
                {
                    // The exception is logged first. The submitted company is then passed to the
                    // message template as a parameter.
                    _logger.LogException(ex);
                    //500 with JSend body
                    var message = _liquidLocalizer[Localize.InternalServerError,
                        //labels needed for liquid variables, no prefix needed
                        recordType => Localize.company,
                        param => new { company = company },
                        exception => ex];
                    //return 500
                    return JSendInternalServerError(ex, message);
                }
            }
        }

        /// <summary>
        ///   Edit a company
        /// </summary>
        /// <remarks>
        /// 
        /// Note:
        /// If UniqueId supplied in the body does not match the route parameter `uniqueId` a `409 Conflict` is returned with `code` field of 1000.
        /// 
        /// A company may only have the addresses defined already else the address will belong to
        ///  the latest company with the same address id and the former company will not have an address.
        ///  
        /// e.g. Updating with an already existing address id will move that address to the company being updated.
        /// 
        ///    
        /// Only HomeAddressId, NotificationsEmailId, OnSiteId, TimeZone, TimeZoneId, PaymentSchannelId are valid reference assignments.
        /// If 200 is returned the body will contain the updated model.
        /// 
        /// **Response body**
        /// 
        ///         {
        ///           "data": {
        ///             "uniqueId": 3616,
        ///             "legalEntityName": "Name1899211783",
        ///             "contractEndDate": null,
        ///             "active": true,
        ///             "minimumCharge": 0,
        ///             "minimumChargeCurrencyId": null,
        ///             "paymentSchannelId": null,
        ///             "homeAddress": null,
        ///             "notificationsEmail": null,
        ///             "onSite": null,
        ///             "timeZone": null,
        ///             "timeZoneId": null,
        ///             "lookup": [
        ///               {
        ///                 "type": "default",
        ///                 "rel": "edit",
        ///                 "href": "http://localhost/api/v2/company/3616"
        ///               },
        ///               {
        ///                 "type": "default",
        ///                 "rel": "cardholders",
        ///                 "href": "http://localhost/api/v2/company/3616/cardholders"
        ///               },
        ///               {
        ///                 "type": "compact",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3616?size=compact"
        ///               },
        ///               {
        ///                 "type": "full",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3616?size=full"
        ///               }
        ///             ]
        ///           },
        ///           "code": 200,
        ///           "message": "",
        ///           "links": {
        ///             "self": "http://localhost/api/v2/company/3616",
        ///             "cardholders": "http://localhost/api/v2/company/3616/cardholders",
        ///             "edit": "http://localhost/api/v2/company/3616",
        ///             "alt": [
        ///               {
        ///                 "type": "compact",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3616?size=compact"
        ///               },
        ///               {
        ///                 "type": "full",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3616?size=full"
        ///               }
        ///             ]
        ///           }
        ///         }
        ///         
        /// </remarks>
        /// <param name="uniqueId"></param>
        /// <param name="company"></param>
        /// <response code="200">Body contains the requested company.</response>
        [HttpPut("company/{uniqueId:int}")]
        [FlexAudit(AuditArea.Company, AuditAction.Update)]
        [ConsumesJson]
        public async Task<ActionResult<Company>> PutAsync(int uniqueId, [FromBody][Required] Company company)
        {
            // Tracking wraps the update, the notification and the error handling.
            using (_logger.TrackMethod(Level.Message, this, "PutAsync"))
            {
                try
                {
                    // The store compares the route id with the body's UniqueId. When they differ,
                    // it returns a conflict result instead of Ok, and that result passes straight
                    // through to the response.
                    var result = await _store.UpdateAsync(uniqueId, company);
                    // Only a successful update is broadcast. A conflict, not-found or validation
                    // result goes back to the caller with no notification.
                    if (result == StoreOperationResult.Ok)
                        await NotifyAllAsync(_ => _.OnCompanyAsync(NotificationState.Edited,
                            result.ReturnValue));
                    // The store result decides the status code. The body carries the updated model
                    // only when the result is Ok.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // The exception is logged first. Both the route id and the submitted body go
                    // to the message template.
                    _logger.LogException(ex);
                    //500 with JSend body
                    var message = _liquidLocalizer[Localize.InternalServerError,
                        //labels needed for liquid variables, no prefix needed
                        recordType => Localize.company,
                        param => new { uniqueId = uniqueId, company = company},
                        exception => ex];
                    //return 500
                    return JSendInternalServerError(ex, message);
                }
            }
        }

        /// <summary>
        ///     Delete a company
        /// </summary>
        /// <remarks>
        /// The body contains the deleted company.
        /// 
        /// 
        /// **Response body**
        /// 
        /// 
        ///         {
        ///           "data": {
        ///             "uniqueId": 3613,
        ///             "legalEntityName": "Name1757488807",
        ///             "contractEndDate": null,
        ///             "active": true,
        ///             "minimumCharge": 0,
        ///             "minimumChargeCurrencyId": null,
        ///             "paymentSchannelId": null,
        ///             "homeAddress": null,
        ///             "notificationsEmail": null,
        ///             "onSite": null,
        ///             "timeZone": null,
        ///             "timeZoneId": null,
        ///             "lookup": [
        ///               {
        ///                 "type": "default",
        ///                 "rel": "edit",
        ///                 "href": "http://localhost/api/v2/company/3613"
        ///               },
        ///               {
        ///                 "type": "default",
        ///                 "rel": "cardholders",
        ///                 "href": "http://localhost/api/v2/company/3613/cardholders"
        ///               },
        ///               {
        ///                 "type": "compact",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3613?size=compact"
        ///               },
        ///               {
        ///                 "type": "full",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3613?size=full"
        ///               }
        ///             ]
        ///           },
        ///           "code": 200,
        ///           "message": "",
        ///           "links": {
        ///             "self": "http://localhost/api/v2/company/3613",
        ///             "cardholders": "http://localhost/api/v2/company/3613/cardholders",
        ///             "edit": "http://localhost/api/v2/company/3613",
        ///             "alt": [
        ///               {
        ///                 "type": "compact",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3613?size=compact"
        ///               },
        ///               {
        ///                 "type": "full",
        ///                 "rel": "alt",
        ///                 "href": "http://localhost/api/v2/company/3613?size=full"
        ///               }
        ///             ]
        ///           }
        ///         }
        /// 
        /// </remarks>
        /// <param name="uniqueId"></param>
        /// <response code="200">Body contains the company deleted.</response>
        [HttpDelete("company/{uniqueId:int}")]
        [Preprocess(Rule = typeof(CompanyPreprocess), Method = "OnDelete")]
        public async Task<ActionResult<Company>> DeleteAsync(int uniqueId)
        {
            // Tracking wraps the delete, the notification and the error handling.
            using (_logger.TrackMethod(Level.Message, this, "DeleteAsync"))
            {
                try
                {
                    // The preprocess rule declared on this action runs before this point, so the
                    // store delete happens only for requests that rule lets through.
                    var result = await _store.DeleteAsync(uniqueId);
                    // The deleted company returned by the store is what gets broadcast. Clients
                    // therefore receive the final state of a record that no longer exists, and
                    // they are notified only when the delete actually succeeded.
                    if (result == StoreOperationResult.Ok)
                        await NotifyAllAsync(_ => _.OnCompanyAsync(NotificationState.Deleted,
                            result.ReturnValue));
                    // On success the response body holds the deleted company, as returned by the
                    // store.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // The exception is logged first. A failure during the notification step also
                    // ends here, after the row has already been deleted.
                    _logger.LogException(ex);
                    //500 with JSend body
                    var message = _liquidLocalizer[Localize.InternalServerError,
                        //labels needed for liquid variables, no prefix needed
                        recordType => Localize.company,
                        param => new { uniqueId = uniqueId },
                        exception => ex];
                    //return 500
                    return JSendInternalServerError(ex, message);
                }
            }
        }

        /// <summary>
        /// Lists all cardholders belonging to the company
        /// </summary>
        /// <remarks>
        /// Returns zero or more company members based on the parameters given.
        /// The `orderBy` parameter defaults to Id ascending.
        /// 
        ///   
        /// 
        ///        {
        ///           "data": [],
        ///           "code": 200,
        ///           "message": "",
        ///           "links": {
        ///             "self": "http://localhost/api/v2/company/3616/members?page=1&pagesize=1",
        ///             "previous": null,
        ///             "next": null,
        ///             "template": "http://localhost/api/v2/company/3616/members?page{page}page-size{page-size}",
        ///             "first": null,
        ///             "last": null,
        ///             "current": {
        ///               "page": 1,
        ///               "pageSize": 1,
        ///               "totalItems": 0,
        ///               "totalPages": 0
        ///             }
        ///           }
        ///         }
        ///     
        /// </remarks>
        /// <param name="uniqueId"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="where"></param>
        /// <param name="orderBy"></param>
        /// <response code="200">Body contains zero or many company members and navigation links.</response>
        [HttpGet("company/{uniqueId:int}/members", Name = "companyMembersGet")]
        [FlexAudit(AuditArea.Company, AuditAction.Lookup, true)]
        public async Task<ActionResult<IEnumerable<CompanyMember>>> MembersAsync(int uniqueId, [FromQuery] int? page = null, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            // Tracking wraps the query and both response paths.
            using (_logger.TrackMethod(Level.Message, this, "MembersAsync"))
            {
                try
                {
                    // The member query is built but not executed here, so filtering, sorting and
                    // paging all run in the database. An unknown uniqueId produces an empty member
                    // list rather than a not-found result, because no separate existence check is
                    // made.
                    var query = _store.LookupMembers(uniqueId, where, orderBy);

                    // Members default to no page at all. Unless the caller passes a page, the
                    // whole filtered member set is loaded into memory in one query. Passing a page
                    // number switches to a paged response with navigation links.
                    if (!page.HasValue)
                    {
                        // Materializing happens here, inside the try block, so any query failure
                        // is caught and answered as 500.
                        var list = await query.ToListAsync();
                        return JSendOk(list);
                    }
                    // The route name must match the Name on this action's HttpGet attribute. The
                    // route values carry uniqueId together with the filter and sort, so the
                    // generated first, next and last links keep the same company, filter and
                    // order. If uniqueId is dropped, link generation cannot fill the route
                    // template.
                    var result = await CreatePagedResultsAsync(query, page.Value, pageSize, Url.Link("companyMembersGet", new { uniqueId, where, orderBy }));
                    return JSendPaged(result);
                }
                catch (Exception ex)
                {
                    // The exception is logged first. All query arguments go to the message
                    // template for diagnosis.
                    _logger.LogException(ex);
                    //500 with JSend body
                    var message = _liquidLocalizer[Localize.MembersInternalServerError,
                        //labels needed for liquid variables, no prefix needed
                        recordType => Localize.institution,
                        param => new { uniqueId = uniqueId, page = page, pageSize = pageSize, where = where, orderBy = orderBy},
                        exception => ex];
                    //return 500
                    return JSendInternalServerError(ex, message);
                }
            }
        }
    }
}
