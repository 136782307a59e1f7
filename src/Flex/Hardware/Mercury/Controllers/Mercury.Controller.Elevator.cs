/*
 * Serves read-only HTTP endpoints for Mercury elevators: a count, a filtered list, a lookup of one
 * elevator by key, and one elevator's trace history. Each action gets its query or record from the
 * injected IElevatorStore and turns the outcome into a JSend response through BaseController
 * helpers. The list-style actions first build an unexecuted query from the store, then either load
 * it whole or pass it to CreatePagedResultsAsync along with a link back to their own route. Every
 * action runs inside a SmartInspect method-tracking scope, and any exception is logged and
 * answered with a localized internal server error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Flex.Common.MVC;
using Flex.Common.JSend;
using Flex.Common.JSend.Mvc;
using Flex.Audit;
using System.Threading.Tasks;

using Gurock.SmartInspect;
using Flex.Localization;
using Flex.Localization.Liquid;

using Flex.Hardware.Mercury.Stores;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Hardware.Mercury.DataObjects;

namespace Flex.Hardware.Mercury.Controllers
{
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware/mercury")]
    [Produces("application/json")]
    [ValidateModel]   
    public class ElevatorController : BaseController 
    {
        /// <summary>
        /// The only data source for the controller; every action reads through it and none of them
        /// writes.
        /// </summary>
        readonly IElevatorStore _store;
        readonly ISession<ElevatorController> _logger;
        readonly ILiquidStringLocalizer _liquidLocalizer;

        public ElevatorController(IElevatorStore store, ISession<ElevatorController> logger, ILiquidStringLocalizer liquidLocalizer) : base()
        {
            _store = store;
            _logger = logger;
            // Each new instance sets the session to Message level, the same level every
            // TrackMethod call below uses.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }        

        [HttpGet("elevators/count")]        
         public async Task<ActionResult<int>> CountAsync(
            Guid? controllerKey,
            [FromQuery] string? where = null
            )
         {
            // Disposing this scope closes the method track on every exit path, including after the
            // catch block has built the error response.
            using(_logger.TrackMethod(Level.Message, this, "CountAsync"))
            { 
                try
                {            
                    // Both controllerKey and the where filter reach the store here, so the count
                    // matches the filtered list.
                    var result = await _store.CountAsync(controllerKey, where);    
                    return CreateHttpResult(result);               
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The count error message carries only the elevator record type and the
                    // exception, not the where filter that was sent.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.LOCALIZE_ERROR_UNABLE_COUNT, recordType => Localize.LOCALIZE_RECORD_TYPE_ELEVATOR, exception => ex]);
                }
            }   
         } 

        [HttpGet("elevators", Name = "ElevatorsGetPaged")]        
        [FlexAudit(AuditArea.Elevator, AuditAction.View, true)]        
        public async Task<ActionResult<IEnumerable<Elevator>>> GetAsync(
            Guid? controllerKey,
            [FromQuery] int? page = 1,
            [FromQuery] int pageSize = 10,
            [FromQuery] string? where = null,
            [FromQuery] string? orderBy = null
            )
        {                
            using(_logger.TrackMethod(Level.Message, this, "GetAsync"))
            { 
                try
                {    
                    // GetAll returns a query that has not run yet, with controllerKey, where and
                    // orderBy already applied, so both branches below execute the same filtered
                    // and sorted query.
                    var qry = _store.GetAll(controllerKey, where, orderBy);

                    // The signature defaults page to 1, so this unpaged branch runs only when page
                    // ends up null, and it loads every matching row with no pageSize limit.
                    if (!page.HasValue)
                    {    
                        var list = await qry.ToListAsync();                                         
                        return JSendOk(list);
                    }
                    else
                    {
                        // The route name must match the Name on this action's HttpGet so the link
                        // points back here. controllerKey, where and orderBy go into the link so that
                        // following it keeps the same controller, filter and sort.
                        var cpr = await CreatePagedResultsAsync(qry, page.Value, pageSize, Url.Link("ElevatorsGetPaged", new { controllerKey = controllerKey, where = where, orderBy = orderBy }));                   
                        return JSendPaged(cpr);
                    }  
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // On failure, where and orderBy are passed to the localized message, and page
                    // and pageSize are not.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.LOCALIZE_ERROR_UNABLE, recordType => Localize.LOCALIZE_RECORD_TYPE_ELEVATOR, param => new { where = where, orderBy = orderBy }, exception => ex]);
                }
            }  
        }  

        /// <summary>
        /// The :guid constraint means a path segment that is not a GUID does not match this action.
        /// </summary>
        [HttpGet("elevator/{uniqueKey:guid}", Name = "ElevatorGet")]        
        [FlexAudit(AuditArea.Elevator, AuditAction.View, true)]
        public async Task<ActionResult<Elevator>> GetAsync(Guid uniqueKey)
        {              
            using(_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {            
                try
                {    
                    // CreateHttpResult chooses the response from whatever the lookup returns, so
                    // what the client gets for an unknown key depends on the store's result for
                    // that key.
                    var result = await _store.LookupAsync(uniqueKey);    
                    return CreateHttpResult(result);               
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.LOCALIZE_ERROR_UNABLE, recordType => Localize.LOCALIZE_RECORD_TYPE_ELEVATOR, recordId => uniqueKey, exception => ex]);
                }
            }   
        }

        [HttpGet("elevator/{uniqueKey:guid}/infoready/trace", Name = "ElevatorTrace")]
        [FlexAudit(AuditArea.TraceHistory, AuditAction.Update)] 
        public async Task<ActionResult<IEnumerable<Flex.API.DataObjects.TraceHistory>>> InfoReadyTraceHistoryAsync(
            Guid uniqueKey,
            [FromQuery] int? page = 1,
            [FromQuery] int pageSize = 10,
            [FromQuery] string? where = null,
            [FromQuery] string? orderBy = null)
        {          
            using(_logger.TrackMethod(Level.Message, this, "InfoReadyTraceHistoryAsync"))
            {                
                try
                {          
                    // Trace history is selected by the elevator's uniqueKey and narrowed and
                    // sorted by the same where and orderBy strings that the list action accepts.
                    var qry = _store.TraceHistory(uniqueKey, where, orderBy);
                    
                    if (!page.HasValue)
                    {
                        var list = await qry.ToListAsync();                                        
                        return JSendOk(list);
                    }
                    else
                    {                 
                        // The paging link is built from the ElevatorTrace route name and carries
                        // where and orderBy as its values.
                        var url = Url.Link("ElevatorTrace", new { where = where, orderBy = orderBy });
                        var pr = await CreatePagedResultsAsync(qry, page.Value, pageSize, url);                
                        return JSendPaged(pr);
                    }   
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // Unlike the other actions, this error message also includes page and
                    // pageSize, so the failing request can be reproduced from the message.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.LOCALIZE_ERROR_UNABLE, recordType => Localize.LOCALIZE_RECORD_TYPE_ELEVATOR, param => new { page = page, pageSize = pageSize, where = where, orderBy = orderBy }, exception => ex]);
                }
            }   
        }
    }
}
