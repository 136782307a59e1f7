/*
 * Serves a GET endpoint that returns every direct command from the command store, sorted, together
 * with per-command execution statistics drawn from transactions in the database context. The store
 * call and the database query run one after the other, and both results go into one JSend success
 * response; any exception becomes a JSend internal server error.
 */
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Engage;
using Flex.Hardware.Stores.Abstraction;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Flex.UI.Controllers
{
    [Route("UI/DirectCommands")]
    [ApiExplorerSettings(IgnoreApi = true)]
    [AuthorizeForOnlyPrilaRio]
    public class DirectCommandsController : BaseController
    {
        private readonly DraravanFusionModel _context;
        private readonly Authorization.IOperatorRightsStore _rightsStore;
        private readonly IDirectCommandStore _directCommandStore;
        private readonly Gurock.SmartInspect.ISession<DirectCommandsController> _logger;


        public DirectCommandsController(DraravanFusionModel context, Authorization.IOperatorRightsStore rightsStore, IDirectCommandStore directCommandStore, Gurock.SmartInspect.ISession<DirectCommandsController> logger)
            : base()
        {
            _context = context;
            _rightsStore = rightsStore;
            _directCommandStore = directCommandStore;
            _logger = logger;
        }

        [HttpGet]
        public async Task<IActionResult> GetAll()
        {
            using var _ = _logger.TrackMethod(Gurock.SmartInspect.Level.Message, this, nameof(GetAll));

            try
            {
                // Only the ReturnValue of the store result is read.
                var getDirectCommandsResult = await _directCommandStore.GetAll();

                // Sorts by Name, with Category breaking ties between commands that share a name.
                var directCommands = getDirectCommandsResult.ReturnValue.ToList().OrderBy(p => p.Name).ThenBy(p => p.Category);

                // Matches each command to transactions whose TransactionData equals its title,
                // keeps event type indexes 405 and 408, then groups by UniqueKey; for example,
                // three matching transactions for one key give Count 3 and Executed set to the
                // newest EventDateTime.
                var lastExecutions = await _context.DRARAVANDirectCommands.Join(_context.Transactions, dc => dc.DirectComandTitle, t => t.TransactionData, (dc, t) => new { dc, t })
                                                               .OrderByDescending(h => h.t.EventDateTime)
                                                               .Where(h => h.t.EventTypeIndex == 405 || h.t.EventTypeIndex == 408)
                                                               .Select(q => new { q.dc.UniqueKey, Name = q.dc.DirectComandTitle, When = q.t.EventDateTime })
                                                               .GroupBy(q => q.UniqueKey)
                                                               .Select(g => new { UniqueKey = g.Key, Count = g.Count(), Executed = g.Select(p => p.When).Max() })
                                                               .ToListAsync();

                // Keying the dictionary by UniqueKey cannot hit duplicates, because GroupBy yields
                // one entry per key.
                return JSendOk(new { DirectCommands = directCommands, LastExecutions = lastExecutions.Where(p => p.Executed.HasValue || p.Count > 0).ToDictionary(p => p.UniqueKey, p => new { p.Executed, p.Count }) });
            }
            catch (Exception exception)
            {
                // Failures from either the store or the query end up here.
                return JSendInternalServerError(exception);
            }
        }
    }
}
