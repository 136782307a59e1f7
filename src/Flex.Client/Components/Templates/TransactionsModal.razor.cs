/*
 * Shows a modal listing trace history records for one hardware item, chosen by the cascaded type
 * string and unique key. Show opens the modal captured during rendering and then runs a search.
 * The search picks a URL by matching the type string, fetches one page, stores the records and
 * page count, and re-renders. The pager in the footer writes back through ActivePageIndex, whose
 * setter shifts the index and starts a new search, so paging and searching share the one-based
 * page field. Hide closes the modal and clears the records.
 */
using Flex.Client.Components.Framework;
using Flex.Client.Components.Transactions;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Client.DataObjects.InfoReady;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Flex.Client.Components.Templates
{
	[Authorize]
	public class TransactionsModal : LoadableComponent
	{
		#region Properties
		/// <summary>
		/// Matched against fixed strings and prefixes such as "0:Door" in
		/// GetTransactionHistoryRequestUrl; a value that matches no case yields an empty URL.
		/// </summary>
		[CascadingParameter(Name = "Type")] public string HardwareType { get; set; }
		/// <summary>
		/// Interpolated into the query string of every request URL; a null key leaves the UniqueKey
		/// value empty.
		/// </summary>
		[CascadingParameter(Name = "Key")] public Guid? HardwareUniqueKey { get; set; }
		[Inject] private IStorageCaching Storage { get; set; }
        [Inject] private HttpClient HttpClient { get; set; }

        #endregion

        #region Observables

        /// <summary>
        /// Starts empty rather than null, so the body shows the no-records message before the first
        /// search. It is replaced on each successful search and reset by Hide.
        /// </summary>
        TraceHistory[] transactions = Array.Empty<TraceHistory>();

		#endregion

		// Fields
		private BlazorStrap.BSModal Modal;

		private bool showing = false;
		/// <summary>
		/// Set only by the two external door cases, so it keeps the value from the last such
		/// search.
		/// </summary>
		private SourceSystem lastSourceSystem;
        /// <summary>
        /// Page count from the last successful response, passed to the pager as PageCount.
        /// </summary>
        private int totalNumberOfPages;
        /// <summary>
        /// One-based page number. ActivePageIndex exposes it minus one, and ExecuteSearch sends it
        /// back as is. Starting at 1 means the first search asks for page 1.
        /// </summary>
        private int _activePageIndex = 1;

        #region Rendering

        /// <summary>
        /// The render tree is built by hand. Sequence numbers are fixed per source position so
        /// Blazor can diff renders, which is why the loop below reuses 49 and 50 for every row.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazorStrap.BSModal>(0);
            builder.AddAttribute(1, "Class", "modal-partial-full");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(modal =>
            {
                modal.OpenComponent<BlazorStrap.BSModalHeader>(3);
                modal.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Hide));
                modal.AddAttribute(5, "ChildContent", (RenderFragment)(header => header.AddContent(6, "Transactions")));
                modal.CloseComponent();
                modal.AddMarkupContent(7, "\r\n\t");
                modal.OpenComponent<BlazorStrap.BSModalBody>(8);
                modal.AddAttribute(9, "ChildContent", (RenderFragment)(body =>
                {
                    body.OpenComponent<Loading>(10);
                    body.AddAttribute(11, "LoadStateProvider", LoadStateProvider);
                    body.CloseComponent();
                    body.AddMarkupContent(12, "\r\n\t\t");
                    body.OpenComponent<BlazorStrap.BSRow>(13);
                    body.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenComponent<BlazorStrap.BSCol>(15);
                        row.AddAttribute(16, "XS", "12");
                        row.AddAttribute(17, "ChildContent", (RenderFragment)(col =>
                        {
                            col.OpenElement(18, "div");
                            col.AddAttribute(19, "class", "card");
                            col.AddMarkupContent(20, "<div class=\"card-header bg-primary text-white\">Transaction Records</div>\r\n\t\t\t\t\t");
                            col.OpenElement(21, "div");
                            col.AddAttribute(22, "class", "card-body");
                            col.OpenComponent<BlazorStrap.BSTable>(23);
                            col.AddAttribute(24, "IsStriped", true);
                            col.AddAttribute(25, "IsHoverable", true);
                            col.AddAttribute(26, "Class", "search-result");
                            col.AddAttribute(27, "ChildContent", (RenderFragment)(table =>
                            {
                                table.OpenComponent<BlazorStrap.BSTableHead>(28);
                                table.AddAttribute(29, "ChildContent", (RenderFragment)(head =>
                                {
                                    head.OpenComponent<BlazorStrap.BSTableRow>(30);
                                    head.AddAttribute(31, "ChildContent", (RenderFragment)(headRow =>
                                    {
                                        headRow.OpenComponent<BlazorStrap.BSTableHeadCell>(32);
                                        headRow.AddAttribute(33, "scope", "col");
                                        headRow.AddAttribute(34, "ChildContent", (RenderFragment)(cell => cell.AddContent(35, "Event Time")));
                                        headRow.CloseComponent();
                                        headRow.AddMarkupContent(36, "\r\n\t\t\t\t\t\t\t\t\t");
                                        headRow.OpenComponent<BlazorStrap.BSTableHeadCell>(37);
                                        headRow.AddAttribute(38, "scope", "col");
                                        headRow.AddAttribute(39, "ChildContent", (RenderFragment)(cell => cell.AddContent(40, "Description")));
                                        headRow.CloseComponent();
                                        headRow.AddMarkupContent(41, "\r\n\t\t\t\t\t\t\t\t\t");
                                        headRow.OpenComponent<BlazorStrap.BSTableHeadCell>(42);
                                        headRow.AddAttribute(43, "scope", "col");
                                        headRow.AddAttribute(44, "ChildContent", (RenderFragment)(cell => cell.AddContent(45, "Address")));
                                        headRow.CloseComponent();
                                    }));
                                    head.CloseComponent();
                                }));
                                table.CloseComponent();
                                table.AddMarkupContent(46, "\r\n\t\t\t\t\t\t\t");
                                table.OpenComponent<BlazorStrap.BSTableBody>(47);
                                table.AddAttribute(48, "ChildContent", (RenderFragment)(tableBody =>
                                {
                                    // Both a null array and an empty array fall through to the
                                    // message row.
                                    if (transactions != null && transactions.Any())
                                    {
                                        foreach (var transaction in transactions)
                                        {
                                            tableBody.OpenComponent<TraceHistoryRow>(49);
                                            tableBody.AddAttribute(50, "Data", transaction);
                                            tableBody.CloseComponent();
                                        }
                                    }
                                    else
                                    {
                                        tableBody.AddMarkupContent(51, "<h3><em>No transaction records found</em></h3>");
                                    }
                                }));
                                table.CloseComponent();
                            }));
                            col.CloseComponent();
                            col.CloseElement();
                            col.CloseElement();
                        }));
                        row.CloseComponent();
                    }));
                    body.CloseComponent();
                    body.AddMarkupContent(52, "\r\n\t\t");
                    body.OpenComponent<BlazorStrap.BSTag>(53);
                    body.AddAttribute(54, "TagType", BlazorStrap.TagType.Division);
                    body.AddAttribute(55, "Class", "d-flex flex-row media-body justify-content-start align-items-center");
                    body.AddAttribute(56, "ChildContent", (RenderFragment)(tag =>
                    {
                        tag.OpenComponent<DevExpress.Blazor.DxPager>(57);
                        tag.AddAttribute(58, "CollapseButtonCount", "10");
                        tag.AddAttribute(59, "PageCount", totalNumberOfPages);
                        // Keeps any page count the pager reports, though the next successful
                        // search overwrites it.
                        tag.AddAttribute(60, "PageCountChanged", EventCallback.Factory.Create<int>(this, value => totalNumberOfPages = value));
                        tag.AddAttribute(61, "ActivePageIndex", ActivePageIndex);
                        // Writing through the property converts the pager index and starts a new
                        // search. For example, picking index 2 stores 3 in _activePageIndex, and
                        // page 3 is requested.
                        tag.AddAttribute(62, "ActivePageIndexChanged", EventCallback.Factory.Create<int>(this, value => ActivePageIndex = value));
                        tag.CloseComponent();
                    }));
                    body.CloseComponent();
                }));
                modal.CloseComponent();
            }));
            // Modal is assigned only here, once the component has rendered, so Show and Hide
            // depend on a prior render.
            builder.AddComponentReferenceCapture(63, reference => Modal = (BlazorStrap.BSModal)reference);
            builder.CloseComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The modal opens before the request, so it is visible while the records load.
        /// </summary>
        public async Task Show()
		{
			this.showing = true;
			Modal.Show();

			await ExecuteSearch();
		}

		private string BuildMercuryTransactionUrl(string requestType, Guid? uniqueKey)
		{
			return $"/api/v2/infoready/{requestType}/trace?UniqueKey={uniqueKey}";
		}

		private string BuildExternalTransactionUrl(string requestType, Guid? uniqueKey, SourceSystem sourceSystem)
		{
			// The source system is sent as its integer enum value, not its name.
			return $"/api/v2/infoready/{requestType}/external/trace?uniqueKey={uniqueKey}&sourceSystem={(int)sourceSystem}";
		}

		/// <summary>
		/// C# tests the cases in order. Exact strings come first, then prefix patterns. A type
		/// string such as "0:Door" plus any suffix misses the exact cases and is caught by the
		/// StartsWith cases, which give the same doors URL.
		/// </summary>
		private string GetTransactionHistoryRequestUrl()
		{
			var url = string.Empty;
			switch (HardwareType)
			{
				case "0:Elevator":
				case "1:Elevator":
					url = BuildMercuryTransactionUrl("elevators", HardwareUniqueKey);
					break;
				case "0:Door":
				case "1:Door":
				// The exact "0:Door" and "1:Door" cases above also satisfy these prefixes; both
				// routes produce the same URL.
				case string s when s.StartsWith("0:Door"):
				case string t when t.StartsWith("1:Door"):
					url = BuildMercuryTransactionUrl("doors", HardwareUniqueKey);
					break;
				// External door types also set lastSourceSystem before building the URL, because
				// the external route needs the source system as a query value.
				case string s when s.StartsWith("9:Door"):
					lastSourceSystem = SourceSystem.Isonas;
					url = BuildExternalTransactionUrl("doors", HardwareUniqueKey, lastSourceSystem);
					break;
				case string s when s.StartsWith("13:Door"):
					lastSourceSystem = SourceSystem.Engage;
					url = BuildExternalTransactionUrl("doors", HardwareUniqueKey, lastSourceSystem);
					break;
				case "0:Input":
					url = BuildMercuryTransactionUrl("inputpoints", HardwareUniqueKey);
					break;
				case "0:SecuredArea":
				case "0:MonitorPointGroup":
					url = BuildMercuryTransactionUrl("monitorpointgroups", HardwareUniqueKey);
					break;
				case "0:Output":
					url = BuildMercuryTransactionUrl("outputpoints", HardwareUniqueKey);
					break;
				case "0:TimeSchedule":
					url = BuildMercuryTransactionUrl("timeschedules", HardwareUniqueKey);
					break;
				default:
					url = string.Empty;
					break;
			}
			return url;
		}

		private async Task ExecuteSearch()
		{
			// Loading is marked before the URL is built and the request is sent, so the Loading
			// component covers the whole fetch.
			LoadState.LoadingStarted();
			var requestUrl = GetTransactionHistoryRequestUrl();
			// ActivePageIndex + 1 is the stored one-based page, so the initial state requests page
			// 1. The value 12 matches the twelve records shown per page.
			var response = await HttpClient.GetPagedJsendAsync(requestUrl, this.ActivePageIndex + 1, 12);
			// On failure, the previous records and page count stay, and loading is still marked
			// finished below.
			if (response.IsSuccess())
			{
				totalNumberOfPages = response.TotalNumberOfPages;
                transactions = response.Deserialize<TraceHistory[]>();
				// InvokeAsync queues the re-render on the component's dispatcher, since this point
				// is reached after an awaited request.
				await InvokeAsync(StateHasChanged);
			}
			LoadState.LoadingFinished();
		}

		public void Hide()
		{
			Modal.Hide();
			this.showing = false;
			// Clearing the records means the next Show displays the empty message until its search
			// returns. The page number is not reset, so reopening requests the page last viewed.
			transactions = Array.Empty<TraceHistory>();
			InvokeAsync(StateHasChanged);
		} 

		protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        #endregion

        /// <summary>
        /// Zero-based view of _activePageIndex used by the pager. The getter subtracts one, the
        /// setter adds one back and starts a search, so every page change refetches.
        /// </summary>
        private int ActivePageIndex
        {
            get
            {
                return _activePageIndex - 1;
            }
            set
            {
                _activePageIndex = value + 1;
                ExecuteSearch();
            }
        }
    }
}
