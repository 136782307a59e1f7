/*
 * Backs the UI dashboard under UI/Dashboard: it reports the database size, stores widget settings
 * per operator and returns widget definitions. Settings writes straight through the
 * DraravanFusionModel context, keyed by widget name and the operator id from the rights store.
 * Widgets and Widget hand the building to the dashboard builder and turn any exception into a
 * JSend internal-server-error response.
 */
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.MVC;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.Privileges;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Common.Mvc;
using Flex.Common.JSend.Mvc;
using Newtonsoft.Json;
using Microsoft.Data.SqlClient;
using Flex.UI.Stores;
using System.Diagnostics;
using Microsoft.Extensions.Configuration;
using System.Linq;

namespace Flex.UI.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [AuthorizeForOnlyPrilaRio]
    [Route("UI/[controller]")]
    public class DashboardController: BaseController
    {
        #region Constructor

        /// <summary>
        /// Data context that Settings uses to read and save FlexV2Dashboards rows.
        /// </summary>
        private readonly DraravanFusionModel _context;
        /// <summary>
        /// Supplies UserId, the operator key that scopes each saved dashboard row.
        /// </summary>
        private readonly IOperatorRightsStore _rightsStore;
        private readonly IDashboardBuilderExecutor _builder;
        private readonly ISession<DashboardController> _logger;
        private readonly IDatabaseSize _databaseSize;

        public DashboardController(DraravanFusionModel context, IOperatorRightsStore rightsStore, IDashboardBuilderExecutor builder, ISession<DashboardController> logger, IDatabaseSize databaseSize)
        {
            _context = context;
            _rightsStore = rightsStore;
            _builder = builder;
            _logger = logger;
            _databaseSize = databaseSize;
        }
        #endregion

        #region Widget Methods



        /// <summary>
        /// Answers GET UI/Dashboard/{name} whatever the name value is. Any exception from
        /// RetrieveSize is swallowed and answered as a successful JSend response.
        /// </summary>
        [HttpGet("{name}")]
        public IActionResult DatabaseSize()
        {
            try
            {
                // Try to retrieve actual database size
                var size = _databaseSize.RetrieveSize();


                return JSendOk(size);
            } catch {
                // If unable to return 0
                return JSendOk<IDatabaseSize.Size>(default);
            }
        }

        /// <summary>
        /// Saves the settings for the dashboard
        /// </summary>
        [HttpPost("{name}")]
        [ConsumesJson]
        public async Task<IActionResult> Settings(string name, [FromBody] JToken data)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(Settings)))
            {

                // Looks up the caller's row for this widget. A later POST with the same name and
                // operator finds this row and overwrites its Data instead of adding another.
                var dash = await _context.FlexV2Dashboards.FirstOrDefaultAsync(p => p.Widget == name && p.OperatorKey == _rightsStore.UserId);

                //if no record exists create a new one
                if (dash == null)
                {
                    // The new entity gets a fresh GUID key and is tracked for insert, so
                    // SaveChangesAsync below commits it together with Data.
                    dash = new FlexV2Dashboard { OperatorKey = _rightsStore.UserId, UniqueKey = Guid.NewGuid(), Widget = name };
                    _context.FlexV2Dashboards.Add(dash);
                }

                // The body is stored as compact JSON text with no indentation, whatever its JSON
                // shape.
                dash.Data = data.ToString(Formatting.None);

                //Save changes
                await _context.SaveChangesAsync();

                return JSendOk();

            }
        }


        /// <summary>
        /// Retrieve a collection of widget types, and optionally a collection of widgets for the current user
        /// </summary>
        [HttpGet("[action]/{type?}/{uniqueKey:guid?}")]
        public async Task<IActionResult> Widgets(string type = null, Guid uniqueKey = default, [FromQuery] bool settingsOnly = false, [FromQuery] Guid parentKey = default)
        {
            using (_logger.TrackMethod(Level.Debug, this, nameof(Widgets)))
            {
                try
                {
                    // When omitted, type is null and uniqueKey and parentKey are Guid.Empty; the
                    // builder receives them as they are.
                    var result = await this._builder.BuildWidgetsAsync(type, uniqueKey, parentKey, settingsOnly);
                    return JSendOk(result);
                }
                catch (Exception ex)
                {
                    // A builder failure becomes a JSend internal-server-error response that
                    // carries the exception, instead of propagating out of the action.
                    return JSendInternalServerError(ex);
                }

            }
        }

        /// <summary>
        /// Retrieves a widget by name, meeting the provided criteria
        /// </summary>
        [HttpGet("[action]/{name}/{type?}/{uniqueKey:guid?}")]
        public async Task<IActionResult> Widget(string name, string type = null, Guid uniqueKey = default, [FromQuery] bool settingsOnly = false, [FromQuery] Guid parentKey = default)
        {
            using (_logger.TrackMethod(Level.Debug, this, nameof(Widget)))
            {
                try
                {
                    // Same pattern as Widgets, but for one widget chosen by name, with the same
                    // defaults and error handling.
                    var widget = await this._builder.BuildWidgetAsync(name, type, uniqueKey, parentKey, settingsOnly);
                    return JSendOk(widget);
                }
                catch (Exception ex)
                {
                    return JSendInternalServerError(ex);
                }

            }

        }

        #endregion
    }
}
