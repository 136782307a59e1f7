using System;
using System.Linq;
using System.Threading.Tasks;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Engage.Stores.Abstraction;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Flex.Common.MVC;

namespace Flex.UI.Controllers
{
    /// <summary>
    ///     Internal Functionality to Flex
    /// </summary>
    [AuthorizeForOnlyPrilaRio]
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("ui/engage")]
    public class EngageController : BaseController
    {
        private readonly DraravanFusionModel _context;
        private readonly IEngageStore _store;

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="context">Instance of <see cref="DraravanFusionModel"/></param>
        /// <param name="store">Instance of <see cref="IEngageStore"/></param>
        public EngageController(DraravanFusionModel context, IEngageStore store)
        {
            _context = context;
            _store = store;
        }


        /// <summary>
        /// Looks up the gateway of the door's site and requests a refresh of the site status.
        /// </summary>
        /// <param name="doorKey">the door unique key</param>
        [HttpGet]
        [Route("{doorKey:guid}/refreshsitestatus")]
        public async Task StartupRefresh(Guid doorKey)
        {
            // The door reference is stored as text, so the key is compared in the default
            // hyphenated lowercase Guid form.
            var door = await _context.EngageDoors.Where(p => p.DeviceReference == doorKey.ToString()).FirstOrDefaultAsync();
            if (door == null) return;
            // The first gateway recorded for the door's site is the one asked to refresh.
            var gateway =  await _context.EngageGateways.Where(p => p.SiteReference == door.SiteReference).FirstOrDefaultAsync();
            if (gateway == null) return;
            // Guid.Parse throws FormatException when the stored gateway reference is not a GUID.
            var gatewayKey = Guid.Parse(gateway.DeviceReference);
            // The site is identified to the store by its gateway key, not the door key.
            var result = _store.RefreshSiteStatus(gatewayKey);

        }
         
    }
}
