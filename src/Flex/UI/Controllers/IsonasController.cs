/*
 * Reports the configuration of one Isonas controller row, found by its unique key, as a JSend
 * state object of five flags. GetAll first checks that a row with the key exists and answers 404
 * otherwise. It then calls each private helper in turn, and each helper queries the same row again
 * on the shared context and turns one stored field into a bool. The helpers are awaited one after
 * another, so the context never runs two queries at once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.MVC;
using Flex.EntityFrameworkCore;
using Flex.UI.DataObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Flex.UI.Controllers
{
    /// <summary>
    ///     Internal Functionality to Flex UI
    /// </summary>
    [AuthorizeForOnlyPrilaRio]
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("ui/isonas")]
    public class IsonasController : BaseController
    {
        /// <summary>
        /// Database context shared by the existence check and every helper query in this
        /// controller.
        /// </summary>
        private readonly DraravanFusionModel _context;

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="context">Instance of <see cref="DraravanFusionModel"/></param>
        public IsonasController(DraravanFusionModel context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns true only when TzEnable is above zero, so a value of 2 gives true while 0 or a
        /// negative value gives false; the next three helpers apply the same test to their own
        /// field.
        /// </summary>
        private async Task<bool> GetFirstCardUnlockEnabled(Guid doorKey)
        {
            var result = await _context.IsonasControllers.Where(p => p.UniqueKey == doorKey).FirstOrDefaultAsync();
            return result.TzEnable > 0 ? true : false;
        }

        private async Task<bool> GetAutoUnlockEnabled(Guid doorKey)
        {
            var result = await _context.IsonasControllers.Where(p => p.UniqueKey == doorKey).FirstOrDefaultAsync();
            return result.TzUnlock > 0 ? true : false;
        }

        private async Task<bool> GetCardOrPinEnabled(Guid doorKey)
        {
            var result = await _context.IsonasControllers.Where(p => p.UniqueKey == doorKey).FirstOrDefaultAsync();
            return result.SerialMode > 0 ? true : false;
        }

        private async Task<bool> GetConfirm(Guid doorKey)
        {
            var result = await _context.IsonasControllers.Where(p => p.UniqueKey == doorKey).FirstOrDefaultAsync();
            return result.Confirmed > 0 ? true : false;
        }

        /// <summary>
        /// Unlike the other helpers, this flag goes through Convert.ToBoolean instead of a
        /// greater-than-zero test.
        /// </summary>
        private async Task<bool> GetDeCommission(Guid doorKey)
        {
            var result = await _context.IsonasControllers.Where(p => p.UniqueKey == doorKey).FirstOrDefaultAsync();
            return Convert.ToBoolean(result.DeCommissioned);
        }

        /// <summary>
        /// Gets the current state for the isonas controller
        /// </summary>
        /// <param name="doorKey">the door to get the state from</param>
        /// <returns>json state</returns>
        [HttpGet]
        [Route("{doorKey:guid}/state")]
        public async Task<IActionResult> GetAll(Guid doorKey)
        {
            // Running this check first means a key with no matching row ends here with 404 before
            // any helper is called.
            if (!await _context.IsonasControllers.AnyAsync(p => p.UniqueKey == doorKey))
            {
                return NotFound();
            }

            var state = new IsonasControlState();
            state.FirstCardUnlock = await GetFirstCardUnlockEnabled(doorKey);
            state.AutoUnlock = await GetAutoUnlockEnabled(doorKey);
            state.CardOrPin = await GetCardOrPinEnabled(doorKey);
            state.Confirm = await GetConfirm(doorKey);
            state.Decommission = await GetDeCommission(doorKey);

            return JSendOk(state);
        }
    }
}
