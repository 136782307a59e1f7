/*
 * Serves cardholder lookups under the UI/Personnel route: a catalog of search types filtered by
 * the operator's rights, a paged search, two record views keyed by GUID and a most-recent listing.
 * Each catalog entry ties a token to one private handler delegate and to the user rights it needs.
 * Search filters the catalog against read rights, dispatches to the entry whose token matches the
 * field, and the handler queries the cardholder store and passes the query to
 * CreatePagedResultsAsync with a URL back to Search. Results go out wrapped in a SearchModel
 * through JSendOk.
 */
using Flex.Audit;
using Flex.Common.MVC;
using Flex.Privileges;
using Gurock.SmartInspect;
using Flex.UI.DataObjects;
using Flex.UI.Stores.Abstraction;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Authorization;
using Flex.UI.DataObjects.Search;
using Newtonsoft.Json;

namespace Flex.UI.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true), Route("UI/Personnel")]
    [AutoAuthorize, AuthorizeForOnlyPrilaRio]
    public class CardholderController : BaseController
    {
        #region Constructor

        /// <summary>
        /// Source of the cardholder queries used by the detail views, MostRecent and the search
        /// handlers.
        /// </summary>
        private readonly ICardholderStore _cardholderStore;
        /// <summary>
        /// Per-right lookup for the current operator. Indexed by a UserRights value, its CanRead
        /// result decides which search types are offered.
        /// </summary>
        private readonly IOperatorRightsStore _rightsStore;
        /// <summary>
        /// Held as the non-generic ISession, although the constructor takes the typed
        /// ISession&lt;CardholderController&gt;.
        /// </summary>
        private readonly ISession _logger;

        public CardholderController(ICardholderStore cardholderStore, IOperatorRightsStore rightsStore, ISession<CardholderController> logger)
        {
            _cardholderStore = cardholderStore;
            _rightsStore = rightsStore;
            _logger = logger;
        }
        #endregion


        #region AvailableSearches
        /// <summary>
        /// Runs the chosen search and echoes the criteria, type and paging values next to the
        /// result. When the query omits page and pageSize, they default to 1 and 10.
        /// </summary>
        [HttpGet("", Name = "PersonnelSearch")]
        public async Task<IActionResult> Search([FromQuery] string field, [FromQuery] string search, [FromQuery] Guid groupId = default,
            [FromQuery] int companyId = 0, [FromQuery] int tenantId = 0, [FromQuery] bool inverse = false, [FromQuery] int? page = 1, [FromQuery] int? pageSize = 10)
        {

            using (_logger.TrackMethod(Level.Message, this, nameof(Search)))
            {

                // A search type is kept only when every right in its RequiredRights is readable,
                // so Full Name needs both name rights. The Where is lazy, so the rights are
                // checked again each time the sequence is enumerated, here and inside
                // ExecuteSearch.
                var avaialbleSearchTypes = AllSearches().Where(p => p.RequiredRights.All(r => _rightsStore[r].CanRead()));

                // When field is null, SearchType falls back to this entry's token. For example, it
                // is "full" when both name rights are readable. ExecuteSearch still gets the null
                // field and returns an empty page, so the client receives a default type with no
                // rows.
                var firstFind = avaialbleSearchTypes.FirstOrDefault();

                // Criteria echoes the raw search text even when it is null. SearchType may hold
                // the fallback token, but the search itself runs on the original field.
                var model = new SearchModel
                {
                    Criteria = search
                    , SearchType = field ?? firstFind?.Token
                    , Page = page
                    , PageSize = pageSize
                    , Result = await this.ExecuteSearch(field, search, groupId, companyId, tenantId, inverse, page, pageSize, avaialbleSearchTypes)
                };

                return JSendOk(model);

            }
        }

        /// <summary>
        /// Lists the search types this operator may use, applying the same rights filter as Search.
        /// </summary>
        [HttpGet("AvailableSearches")]
        public IActionResult AvailableSearches()
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(AvailableSearches)))
            {
                var avaialbleSearchTypes = AllSearches().Where(p => p.RequiredRights.All(r => _rightsStore[r].CanRead()));
                return JSendOk(avaialbleSearchTypes);
            }
        }
        #endregion

        #region Star Mode

        
        [HttpGet("advanced/{uniqueKey:guid}")]
        [FlexAudit(AuditArea.Master, AuditAction.View, true)]
        public async Task<IActionResult> Details(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(Details)))
            {
                var instance = await _cardholderStore.DetailsAsync(uniqueKey);

                // Not found covers two cases: a store result other than Successful, and a
                // successful call that returned no record. Only a found record reaches
                // CreateHttpResult.
                if (instance.Result != Common.Stores.StoreOperationResult.Successful || instance.ReturnValue == null)
                    return NotFound();

                return CreateHttpResult(instance);
            }

        }
        #endregion

        #region Star Mode
        [HttpGet("minimal/{uniqueKey:guid}")]
        [FlexAudit(AuditArea.Master, AuditAction.View, true)]
        public async Task<IActionResult> Basics(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(Basics)))
            {
                var instance = await _cardholderStore.BasicsAsync(uniqueKey);

                // Same not-found rule as Details, applied to BasicsAsync instead of DetailsAsync.
                if (instance.Result != Common.Stores.StoreOperationResult.Successful || instance.ReturnValue == null)
                    return NotFound();

                return CreateHttpResult(instance);
            }

        }

        /// <summary>
        /// Lists cardholders by the added, updated and byOperator flags. The flags and the group,
        /// company, tenant and inverse filters go straight to SearchMostRecent, with no search-type
        /// lookup.
        /// </summary>
        [HttpGet("mostRecent", Name ="SearchMostRecent")]
        [FlexAudit(AuditArea.Master, AuditAction.View, true)]
        public async Task<IActionResult> MostRecent([FromQuery] bool added = true, [FromQuery] bool updated = true, [FromQuery] bool byOperator = false,
      [FromQuery] Guid groupId = default, [FromQuery] int companyId = 0, [FromQuery] int tenantId = 0, [FromQuery] bool inverse = false, [FromQuery]int? page = 1, [FromQuery] int? pageSize = 10)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(MostRecent)))
            {
                var query = await _cardholderStore.SearchMostRecent(added, updated, byOperator, groupId, companyId, tenantId, inverse);

                // page.Value and pageSize.Value need both paging values present, and the defaults
                // 1 and 10 supply them when the query omits them. The URL passed on carries every
                // filter and points back at this action.
                var model = new SearchModel
                {
                    Page = page
                    , PageSize = pageSize
                    , Result = await this.CreatePagedResultsAsync(query, page.Value, pageSize.Value, Url.Action("MostRecent", new { added, updated, byOperator, page, pageSize, groupId, companyId, inverse, tenantId }))
                };

                return this.JSendOk(model);
            }
        }
        #endregion

        #region Private Methods


        /// <summary>
        /// Builds the catalog fresh on each call, with every delegate bound to this controller
        /// instance. Entries that set no Category or DataType keep the SearchType defaults
        /// "Personnel" and "string". Tokens are matched ignoring case, so they need to stay
        /// distinct ignoring case.
        /// </summary>
        private IEnumerable<SearchType> AllSearches()
        {
            return new[]
            {
               new SearchType{ Name = "Full Name", Token = "full", ExecuteSearch = this.FullNameSearch, RequiredRights = new[] { UserRights.CardholderFirstName,UserRights.CardholderLastName } }
               ,new SearchType{ Name = "First Name", Token = "first", ExecuteSearch = this.FirstNameSearch, RequiredRights = new[] { UserRights.CardholderFirstName } }
               ,new SearchType{ Name = "Last Name", Token = "last", ExecuteSearch = this.LastNameSearch, RequiredRights = new[] { UserRights.CardholderLastName } }
               ,new SearchType{ Name = "Location", Token = "location", ExecuteSearch = this.LocationSearch, RequiredRights = new[] { UserRights.CardholderLocation } }
               ,new SearchType{ Name = "Department", Token = "department", ExecuteSearch = this.DepartmentSearch, RequiredRights = new[] { UserRights.CardholderDepartment } }
               ,new SearchType{ Name = "Card Number", Token = "card", ExecuteSearch = this.CardNumberSearch, RequiredRights = new[] { UserRights.CardholderCardNumber }, Category = "Credential" }
               ,new SearchType{ Name = "Expiration", Token = "expiration", ExecuteSearch = this.ExpirationSearch, RequiredRights = new[] { UserRights.CardholderCardExpiration }, DataType="Date", Category = "Credential"}                
            };


        }

        /// <summary>
        /// Dispatches to one handler, or returns an empty Cardholder page whenever there is nothing
        /// to run.
        /// </summary>
        private async Task<IPagedResult> ExecuteSearch(string field, string criteria, Guid groupId, int companyId, int tenantId, bool inverse, int? page, int? pageSize, IEnumerable<SearchType> availableSearches)
        {
            //Return Empty list if field is null or empty
            if (string.IsNullOrEmpty(field))
                return new PagedResults<DataObjects.Search.Cardholder>();

            //Return empty list if search and custom search fields are missing
            if (!page.HasValue && !pageSize.HasValue && string.IsNullOrEmpty(criteria))
                return new PagedResults<DataObjects.Search.Cardholder>();

            // This point is also reached when criteria is empty but a page value is present. For
            // example, with field "last", search null and page 1, criteria becomes "" and the
            // last-name search runs with an empty term.
            if (criteria is null)
                criteria = string.Empty;


            // Because the token match ignores case, field "LAST" selects Last Name. A token the
            // operator lacks rights for is absent from availableSearches and falls through to the
            // empty result below.
            var action = availableSearches.FirstOrDefault(p => string.Equals(p.Token, field, StringComparison.OrdinalIgnoreCase));

            if (action == null)
                return new PagedResults<DataObjects.Search.Cardholder>();

            // The handler gets the arguments in the order the SearchType delegate declares them.
            return await action.ExecuteSearch(field, criteria, groupId, companyId, tenantId, inverse, page, pageSize);
        }

        /// <summary>
        /// Each handler passes null as the store's second argument. Its Url.Action link targets
        /// Search and rebuilds field, search, paging and filters from its own parameters.
        /// </summary>
        private async Task<IPagedResult> DepartmentSearch(string field, string search, Guid groupId, int companyId, int tenantId, bool inverse, int? page, int? pageSize)
        {
            var query = await _cardholderStore.SearchByDepartmentAsync(search, null, groupId, companyId, tenantId, inverse);

            return await this.CreatePagedResultsAsync(query, page.Value, pageSize.Value, Url.Action("Search", new { field, search, page, pageSize, groupId, companyId, inverse, tenantId }));
        }
        private async Task<IPagedResult> FullNameSearch(string field, string search, Guid groupId, int companyId, int tenantId, bool inverse, int? page, int? pageSize)
        {
            var query = await _cardholderStore.SearchByFullnameAsync(search, null, groupId, companyId, tenantId, inverse);

            return await this.CreatePagedResultsAsync(query, page.Value, pageSize.Value, Url.Action("Search", new { field, search, page, pageSize, groupId, companyId, inverse, tenantId }));
        }
        private async Task<IPagedResult> FirstNameSearch(string field, string search, Guid groupId, int companyId, int tenantId, bool inverse, int? page, int? pageSize)
        {
            var query = await _cardholderStore.SearchByFirstNameAsync(search, null, groupId, companyId, tenantId, inverse);

            return await this.CreatePagedResultsAsync(query, page.Value, pageSize.Value, Url.Action("Search", new { field, search, page, pageSize, groupId, companyId, inverse, tenantId }));
        }
        /// <summary>
        /// NonAction keeps this public method from being exposed as an MVC endpoint. Here it is
        /// reached through the Last Name delegate.
        /// </summary>
        [NonAction]
        public async Task<IPagedResult> LastNameSearch(string field, string search, Guid groupId, int companyId, int tenantId, bool inverse, int? page, int? pageSize)
        {
            var query = await _cardholderStore.SearchByLastNameAsync(search, null, groupId, companyId, tenantId, inverse);

            return await this.CreatePagedResultsAsync(query, page.Value, pageSize.Value, Url.Action("Search", new { field, search, page, pageSize, groupId, companyId, inverse, tenantId }));
        }

        private async Task<IPagedResult> LocationSearch(string field, string search, Guid groupId, int companyId, int tenantId, bool inverse, int? page, int? pageSize)
        {
            var query = await _cardholderStore.SearchByLocationAsync(search, null, groupId, companyId, tenantId, inverse);

            return await this.CreatePagedResultsAsync(query, page.Value, pageSize.Value, Url.Action("Search", new { field, search, page, pageSize, groupId, companyId, inverse, tenantId }));
        }

        private async Task<IPagedResult> CardNumberSearch(string field, string search, Guid groupId, int companyId, int tenantId, bool inverse, int? page, int? pageSize)
        {
            var query = await _cardholderStore.SearchByCardNumberAsync(search, null, groupId, tenantId, companyId, inverse);

            return await this.CreatePagedResultsAsync(query, page.Value, pageSize.Value, Url.Action("Search", new { field, search, page, pageSize, groupId, companyId, inverse, tenantId }));
        }

        /// <summary>
        /// The search text must parse as a DateTime under the current culture. If it does not, the
        /// store is not queried and null comes back, so Search returns a SearchModel whose Result
        /// is null.
        /// </summary>
        private async Task<IPagedResult> ExpirationSearch(string field, string search, Guid groupId, int companyId, int tenantId, bool inverse, int? page, int? pageSize)
        {
            if (!DateTime.TryParse(search, out DateTime searchDate))
            {
                return null;
            }

            var query = await _cardholderStore.SearchByExpirationAsync(searchDate, null, groupId, companyId, tenantId, inverse);

            return await this.CreatePagedResultsAsync(query, page.Value, pageSize.Value, Url.Action("Search", new { field, search, page, pageSize, groupId, companyId, inverse, tenantId }));
        }
        #endregion
        #region Classes

        /// <summary>
        /// Describes one search option for the client. RequiredRights and ExecuteSearch carry
        /// Newtonsoft's JsonIgnore, so a Newtonsoft serializer emits only Name, Category, Token and
        /// DataType.
        /// </summary>
        public class SearchType
        {
            public string Name { get; set; }
            public string Category { get; set; } = "Personnel";
            public string Token { get; set; }
            public string DataType { get; set; } = "string";
            [JsonIgnore]
            public IEnumerable<UserRights> RequiredRights { get; set; }
            /// <summary>
            /// The arguments are field, search text, groupId, companyId, tenantId, inverse, page
            /// and pageSize, in the same order as the handler methods.
            /// </summary>
            [JsonIgnore]
            public Func<string, string, Guid, int, int, bool, int?, int?, Task<IPagedResult>> ExecuteSearch {get; set; }
        }
        /// <summary>
        /// Response envelope for Search and MostRecent. MostRecent leaves Criteria and SearchType
        /// null. Result starts as an empty non-generic PagedResults.
        /// </summary>
        public class SearchModel
        {
            public string Criteria { get; set; }
            public int? Page { get; set; }
            public int? PageSize { get; set; }
            public string SearchType { get; set; }
            public IPagedResult Result { get; set; } = new PagedResults();
        }

        #endregion
    }
}
