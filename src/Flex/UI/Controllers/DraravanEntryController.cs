using System;
using System.Threading.Tasks;
using Flex.API;
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Authorization;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Mvc;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flex.UI.Controllers
{
    /// <summary>
    ///     DRARAVAN Entries Resource
    /// </summary>
    [AuthorizeForOnlyPrilaRio]
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("UI/DraravanEntry")]
    [RequiresOperatorPermission(UserRights.IntegrationAdminPerm)]
    public class DraravanEntryController : BaseController
    {
        private readonly ISession<DraravanEntryController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly IDraravanEntryStore _draravanEntryStore;

        /// <summary>
        ///     Default Constructor
        /// </summary>
        /// <param name="draravanEntryStore">Instance of <see cref="IDraravanEntryStore"/></param>
        /// <param name="logger">Instance of <see cref="ISession{T}"/></param>
        /// <param name="liquidLocalizer">Instance of <see cref="ILiquidStringLocalizer"/></param>
        public DraravanEntryController(IDraravanEntryStore draravanEntryStore, ISession<DraravanEntryController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _logger = logger;
            _draravanEntryStore = draravanEntryStore;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        ///      Retrieves DRARAVAN Entries by Titles.
        /// </summary>
        /// <param name="page">Optional: For Paging purposes the ordinal page, minimum 1, default is 1</param>
        /// <param name="pageSize">Optional: The number of entries per page, minimum 1, default is 200</param>
        /// <param name="where">Optional: Filtering criteria in NSoql-Syntax</param>
        /// <returns>JSend Paged Result with <see cref="DraravanEntry"/> </returns>
        [HttpGet("titles", Name = "GetTitles")]
        public async Task<IActionResult> GetTitles([FromQuery]int? page = 1, [FromQuery]int? pageSize = 200, [FromQuery]string where = null, [FromQuery]string orderBy = null)
        {
            // The tracking scope is disposed when the method returns, so the log shows entry and
            // exit for every call, including failed ones.
            using(((ISession)_logger).TrackMethod(Level.Message, this, nameof(GetTitles)))
            {
                // The store only builds the filtered, ordered title query here; paging is applied
                // to it afterwards, not inside the store.
                var qry = _draravanEntryStore.GetTitles(where, orderBy);
                // The link keeps the filter and sort order, so following pages repeat the same
                // query; page and page size are not put into it here.
                var url = Url.Action("GetTitles", new { where, orderBy });
                // Both values are non-null when the query omits them, because the defaults of 1
                // and 200 apply; a page of 3 with size 200 starts at entry 401.
                var pagedResult = await CreatePagedResultsAsync(qry, page.Value, pageSize.Value, url);
                return JSendPaged(pagedResult);
            }            
        }

        /// <summary>
        ///      Retrieves DRARAVAN Entries by Departments.
        /// </summary>
        /// <param name="page">Optional: For Paging purposes the ordinal page, minimum 1, default is 1</param>
        /// <param name="pageSize">Optional: The number of entries per page, minimum 1, default is 200</param>
        /// <param name="where">Optional: Filtering criteria in NSoql-Syntax</param>
        /// <returns>JSend Paged Result with <see cref="DraravanEntry"/> </returns>
        [HttpGet("departments", Name = "GetDepartments")]
        public async Task<IActionResult> GetDepartments([FromQuery] int? page = 1, [FromQuery] int? pageSize = 200, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (((ISession)_logger).TrackMethod(Level.Message, this, nameof(GetDepartments)))
            {
                // Same pattern as titles: filter and order come from the store, paging from the
                // base controller.
                var qry = _draravanEntryStore.GetDepartments(where, orderBy);
                // Filter and order travel in the paging link so later department pages stay
                // consistent.
                var url = Url.Action("GetDepartments", new { where, orderBy });
                var pagedResult = await CreatePagedResultsAsync(qry, page.Value, pageSize.Value, url);
                return JSendPaged(pagedResult);
            }
        }

        /// <summary>
        ///      Retrieves DRARAVAN Entries by Sites.
        /// </summary>
        /// <param name="page">Optional: For Paging purposes the ordinal page, minimum 1, default is 1</param>
        /// <param name="pageSize">Optional: The number of entries per page, minimum 1, default is 200</param>
        /// <param name="where">Optional: Filtering criteria in NSoql-Syntax</param>
        /// <returns>JSend Paged Result with <see cref="DraravanEntry"/> </returns>
        [HttpGet("sites", Name = "GetSites")]
        public async Task<IActionResult> GetSites([FromQuery] int? page = 1, [FromQuery] int? pageSize = 200, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (((ISession)_logger).TrackMethod(Level.Message, this, nameof(GetSites)))
            {
                // Same pattern as titles, built on the site query.
                var qry = _draravanEntryStore.GetSites(where, orderBy);
                var url = Url.Action("GetSites", new { where, orderBy });
                var pagedResult = await CreatePagedResultsAsync(qry, page.Value, pageSize.Value, url);
                return JSendPaged(pagedResult);
            }
        }

        /// <summary>
        ///      Retrieves DRARAVAN Entries by Locations.
        /// </summary>
        /// <param name="page">Optional: For Paging purposes the ordinal page, minimum 1, default is 1</param>
        /// <param name="pageSize">Optional: The number of entries per page, minimum 1, default is 200</param>
        /// <param name="where">Optional: Filtering criteria in NSoql-Syntax</param>
        /// <returns>JSend Paged Result with <see cref="DraravanEntry"/> </returns>
        [HttpGet("locations", Name = "GetLocations")]
        public async Task<IActionResult> GetLocations([FromQuery] int? page = 1, [FromQuery] int? pageSize = 200, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (((ISession)_logger).TrackMethod(Level.Message, this, nameof(GetLocations)))
            {
                // Same pattern as titles, built on the location query.
                var qry = _draravanEntryStore.GetLocations(where, orderBy);
                var url = Url.Action("GetLocations", new { where, orderBy });
                var pagedResult = await CreatePagedResultsAsync(qry, page.Value, pageSize.Value, url);
                return JSendPaged(pagedResult);
            }
        }

        /// <summary>
        /// Create a single new DRARAVAN Entry record
        /// </summary>
        [HttpPost]
        [ConsumesJson]
        public async Task<ActionResult<DraravanEntry>> PostAsync([FromBody]EntryBody entry)
        {
            using (((ISession)_logger).TrackMethod(Level.Message, this, nameof(PostAsync)))
            {
                try
                {
                    StoreResult<DraravanEntry> result;
                    // An entry is identified by its description together with its category, so
                    // both must be supplied.
                    result = await _draravanEntryStore.InsertAsync(entry.Description, entry.Category);
                    // The store result decides the HTTP status, so a rejected insert is reported
                    // without throwing.
                    return CreateHttpResult(result);
                }
                catch (Exception e)
                {
                    ((ISession)_logger).LogException(e);
                    // The message names the description and category so the operator can see which
                    // entry failed; insert and delete share this wording.
                    return this.JSendInternalServerError(e, _liquidLocalizer[Localize.SerialGenericUpdateError, recordType => Localize.SerialGenericUpdateRecordType, param => new { Description = entry.Description, Category = entry.Category }, exception => e]);
                }
            }
        }

        /// <summary>
        /// Delete a single DRARAVAN Entry record
        /// </summary>
        [HttpDelete]
        [ConsumesJson]
        public async Task<ActionResult<DraravanEntry>> DeleteAsync([FromBody] EntryBody entry)
        {
            using (((ISession)_logger).TrackMethod(Level.Message, this, nameof(DeleteAsync)))
            {
                try
                {
                    StoreResult<DraravanEntry> result;
                    // Deletion uses the same description and category pair that identified the
                    // entry when it was inserted.
                    result = await _draravanEntryStore.DeleteAsync(entry.Description, entry.Category);
                    return CreateHttpResult(result);
                }
                catch (Exception e)
                {
                    ((ISession)_logger).LogException(e);
                    // The same message as insert is used, carrying the entry's description and
                    // category.
                    return this.JSendInternalServerError(e, _liquidLocalizer[Localize.SerialGenericUpdateError, recordType => Localize.SerialGenericUpdateRecordType, param => new { Description = entry.Description, Category = entry.Category }, exception => e]);
                }
            }
        }
    }
}
