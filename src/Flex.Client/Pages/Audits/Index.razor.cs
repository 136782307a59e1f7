/*
 * Renders an authorized Blazor page showing the audit history of one cardholder, credential or
 * hardware record, chosen by the route's type name and short-GUID id. OnParametersSetAsync decodes
 * the id and loads a record summary for cardholders and credentials. It then calls ExecuteSearch,
 * which builds a paged, filtered URL and stores the returned page of AuditDetails and the page
 * count. BuildRenderTree and its helpers draw a summary card with an action filter, a table of
 * audit rows, a pager and a QuickView modal from that shared state. Moving the pager or pressing
 * Show Selected runs the search again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using BlazorStrap;
using DevExpress.Blazor;
using Flex.Client.Components.Audits;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Layout;
using Flex.Client.DataObjects.AuditHistory;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Flurl;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Flex.Client.Pages.Audits
{
	/// <summary>
	/// Both route segments are required: AuditTypeId decides which record is summarised and which
	/// audit endpoint is queried, and Id is a short GUID decoded in OnParametersSetAsync.
	/// </summary>
	[Authorize, Layout(typeof(MainLayout)), Route("/audits/{AuditTypeId}/{Id}")]
	public class Index : LoadableComponent
	{
		[Parameter]
		public string? Id { get; set; }

		[Parameter]
		public string? AuditTypeId { get; set; }


		[Inject]
		private NavigationManager NavigationManager { get; set; }


		[Inject]
		private IAlertMixins Mixins { get; set; } = default!;
		//===========================================================================================
		//Global Variable
		//==========================================================================================
		[Inject] private HttpClient HttpClient { get; set; }

		/// <summary>
		/// Starts as an empty object so the summary can render even when the fetch fails or the
		/// type is not Credential.
		/// </summary>
		private Credential _credential = new();
		private Cardholder _cardholder = new();
		/// <summary>
		/// Decoded from Id on every parameter set and reused in both the summary and the audit URL.
		/// </summary>
		private Guid _uniqueKey;
		private bool moreOptionsShowing;
		/// <summary>
		/// Defaults to the first four options (Add, Edit, Delete, Execute), so Retrieve and None
		/// are filtered out until the user adds them.
		/// </summary>
		private IEnumerable<AuditAction> FilterSelections { get; set; } = FilterOptions.DataSource.Take(4).Select(t => t.Action);
		/// <summary>
		/// Stays null until a search succeeds; BuildAuditRecords treats null and empty alike.
		/// </summary>
		private List<AuditDetails>? AuditDetailsList = null;
		/// <summary>
		/// Filled by the component reference capture after QuickView renders; the Quick View
		/// buttons depend on it.
		/// </summary>
		private QuickView? _quickViewModal;
		private const string CardClass = "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow";

		/// <summary>
		/// Pairs each AuditAction with display text; the tag box reads these by name through
		/// TextFieldName and ValueFieldName.
		/// </summary>
		public class AuditActionFilterOption
		{
			public AuditAction Action { get; set; }
			public string Description { get; set; }
		}

		public static class FilterOptions
		{
			/// <summary>
			/// Built once on first access and shared by every page instance, since the holder is
			/// static.
			/// </summary>
			private static readonly Lazy<List<AuditActionFilterOption>> dataSource = new(() =>
			{
				return new List<AuditActionFilterOption>
				{
					new() {Action = AuditAction.Add, Description = AuditAction.Add.ToString()},
					new() {Action = AuditAction.Edit, Description = AuditAction.Edit.ToString()},
					new() {Action = AuditAction.Delete, Description = AuditAction.Delete.ToString()},
					new() {Action = AuditAction.Execute, Description = AuditAction.Execute.ToString()},
					new() {Action = AuditAction.Retrieve, Description = AuditAction.Retrieve.ToString()},
					new() {Action = AuditAction.None, Description = AuditAction.None.ToString()}
				};
			});
			public static List<AuditActionFilterOption> DataSource => dataSource.Value;
		}

		/// <summary>
		/// Sequence numbers only need to be unique and increasing within one method, which is why
		/// they jump between sections.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Loading>(0);
			builder.AddAttribute(1, "LoadStateProvider", LoadStateProvider);
			builder.CloseComponent();

			// While loading, only the Loading component is emitted, so the rest of the page never
			// renders against half-loaded state.
			if (LoadStateProvider == null || LoadStateProvider.IsLoading)
			{
				return;
			}

			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "m-5");

			// Title
			builder.OpenComponent<BSRow>(4);
			builder.AddAttribute(5, "ChildContent", (RenderFragment)(row =>
			{
				row.OpenComponent<BSCol>(6);
				row.AddAttribute(7, "XS", "12");
				row.AddAttribute(8, "ChildContent", (RenderFragment)(col =>
				{
					col.OpenElement(9, "h2");
					// For example, a route type of Cardholder gives the heading "Cardholder Audit
					// History".
					col.AddContent(10, AuditTypeId);
					col.AddContent(11, " Audit History");
					col.CloseElement();
				}));
				row.CloseComponent();
			}));
			builder.CloseComponent();

			// Summary of the audited record and the filter
			builder.OpenComponent<BSRow>(13);
			builder.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
			{
				row.OpenComponent<BSCol>(15);
				row.AddAttribute(16, "XS", "6");
				row.AddAttribute(17, "ChildContent", (RenderFragment)(col =>
				{
					col.OpenComponent<BSCard>(18);
					col.AddAttribute(19, "ChildContent", (RenderFragment)(card =>
					{
						card.OpenComponent<DxFormLayout>(20);
						card.AddAttribute(21, "ChildContent", (RenderFragment)BuildSummaryItems);
						card.CloseComponent();
					}));
					col.CloseComponent();
				}));
				row.CloseComponent();
			}));
			builder.CloseComponent();

			// Audit records
			builder.OpenComponent<BSRow>(89);
			builder.AddAttribute(90, "ChildContent", (RenderFragment)(row =>
			{
				row.OpenComponent<BSCol>(91);
				row.AddAttribute(92, "XS", "12");
				row.AddAttribute(93, "ChildContent", (RenderFragment)BuildAuditRecords);
				row.CloseComponent();
			}));
			builder.CloseComponent();

			// Pager
			builder.OpenComponent<BSTag>(156);
			builder.AddAttribute(157, "TagType", TagType.Division);
			builder.AddAttribute(158, "Class", "d-flex flex-row media-body justify-content-start align-items-center");
			builder.AddAttribute(159, "ChildContent", (RenderFragment)(tag =>
			{
				tag.OpenComponent<DxPager>(160);
				tag.AddAttribute(161, "CollapseButtonCount", "10");
				tag.AddAttribute(162, "PageCount", totalNumberOfPages);
				// The pager reports page changes through this callback and the next one; setting
				// ActivePageIndex also starts a new search.
				tag.AddAttribute(163, "PageCountChanged", EventCallback.Factory.Create<int>(this, value => totalNumberOfPages = value));
				tag.AddAttribute(164, "ActivePageIndex", ActivePageIndex);
				tag.AddAttribute(165, "ActivePageIndexChanged", EventCallback.Factory.Create<int>(this, value => ActivePageIndex = value));
				tag.CloseComponent();
			}));
			builder.CloseComponent();

			builder.CloseElement();

			// Placed outside the main div so a single modal instance serves every row; the capture
			// stores it in _quickViewModal.
			builder.OpenComponent<QuickView>(166);
			builder.AddAttribute(167, "AuditDetails", AuditDetailsList);
			builder.AddComponentReferenceCapture(168, value => _quickViewModal = (QuickView)value);
			builder.CloseComponent();
		}

		/// <summary>
		/// Each item sits in its own region so AddReadOnlyItem can reuse its sequence numbers 0 to
		/// 8 without clashing.
		/// </summary>
		private void BuildSummaryItems(RenderTreeBuilder layout)
		{
			// Matching here ignores case, while fetching and URL building use exact names;
			// Hardware shows only its re-encoded key, since no hardware record is loaded.
			if (AuditTypeId.ToLower() == "credential")
			{
				layout.OpenRegion(22);
				AddReadOnlyItem(layout, "CardNumber", _credential.CardNumber?.ToString());
				layout.CloseRegion();

				layout.OpenRegion(32);
				AddReadOnlyItem(layout, "Active", _credential.Active?.ToString());
				layout.CloseRegion();
			}

			if (AuditTypeId.ToLower() == "cardholder")
			{
				layout.OpenRegion(41);
				// When both names are null this still shows ", ".
				AddReadOnlyItem(layout, "Name", _cardholder.LastName + ", " + _cardholder.FirstName);
				layout.CloseRegion();

				layout.OpenRegion(51);
				AddReadOnlyItem(layout, "Company", _cardholder.CompanyName);
				layout.CloseRegion();
			}

			if (AuditTypeId.ToLower() == "hardware")
			{
				layout.OpenRegion(60);
				AddReadOnlyItem(layout, "UniqueKey", _uniqueKey.ToShortGuid());
				layout.CloseRegion();
			}

			layout.OpenComponent<DxFormLayoutItem>(69);
			layout.AddAttribute(70, "Caption", "Show audit action(s): ");
			layout.AddAttribute(71, "ColSpanMd", 12);
			layout.AddAttribute(72, "Template", (RenderFragment<object>)(context => template =>
			{
				// Handed to the tag box together with Values and ValuesChanged so the component
				// can bind to FilterSelections.
				Expression<Func<IEnumerable<AuditAction>>> valuesExpression = () => FilterSelections;

				template.OpenComponent<DxTagBox<AuditActionFilterOption, AuditAction>>(73);
				template.AddAttribute(74, "Data", FilterOptions.DataSource);
				template.AddAttribute(75, "TextFieldName", "Description");
				template.AddAttribute(76, "ValueFieldName", "Action");
				template.AddAttribute(77, "CssClass", "demo-listbox");
				template.AddAttribute(78, "Values", FilterSelections);
				// Changing the selection only updates FilterSelections; no search runs until the
				// button is pressed.
				template.AddAttribute(79, "ValuesChanged", EventCallback.Factory.Create<IEnumerable<AuditAction>>(this, values => FilterSelections = values));
				template.AddAttribute(80, "ValuesExpression", valuesExpression);
				template.CloseComponent();

				template.OpenComponent<BSButton>(82);
				template.AddAttribute(83, "class", "m-1 float-right");
				template.AddAttribute(84, "Color", Color.Secondary);
				template.AddAttribute(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateSelected));
				template.AddAttribute(86, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(87, "Show Selected")));
				template.CloseComponent();
			}));
			layout.CloseComponent();
		}

		/// <summary>
		/// Static and self-contained; callers wrap it in OpenRegion so its sequence numbers from 0
		/// stay local.
		/// </summary>
		private static void AddReadOnlyItem(RenderTreeBuilder layout, string caption, string? text)
		{
			layout.OpenComponent<DxFormLayoutItem>(0);
			layout.AddAttribute(1, "Caption", caption);
			layout.AddAttribute(2, "ColSpanMd", 12);
			layout.AddAttribute(3, "Template", (RenderFragment<object>)(context => template =>
			{
				template.OpenElement(4, "p");
				template.AddAttribute(5, "class", "w-100");
				template.OpenComponent<DxTextBox>(6);
				template.AddAttribute(7, "ReadOnly", true);
				template.AddAttribute(8, "Text", text);
				template.CloseComponent();
				template.CloseElement();
			}));
			layout.CloseComponent();
		}

		private void BuildAuditRecords(RenderTreeBuilder col)
		{
			// Shows a message instead of an empty table, whether no search has succeeded yet or
			// the page came back empty.
			if (AuditDetailsList == null || !AuditDetailsList.Any())
			{
				col.AddMarkupContent(154, "<h3><em>No audit records found</em></h3>");
				return;
			}

			col.OpenElement(94, "div");
			col.AddAttribute(95, "class", "card");
			col.AddMarkupContent(96, "<div class=\"card-header bg-primary text-white\">Audit Records</div>");
			col.OpenElement(97, "div");
			col.AddAttribute(98, "class", "card-body");

			col.OpenComponent<BSTable>(99);
			col.AddAttribute(100, "IsStriped", true);
			col.AddAttribute(101, "IsHoverable", true);
			col.AddAttribute(102, "Class", "search-result");
			col.AddAttribute(103, "ChildContent", (RenderFragment)(table =>
			{
				table.OpenComponent<BSTableHead>(104);
				table.AddAttribute(105, "ChildContent", (RenderFragment)(head =>
				{
					head.OpenComponent<BSTableRow>(106);
					head.AddAttribute(107, "ChildContent", (RenderFragment)(headRow =>
					{
						headRow.OpenRegion(108);
						AddHeadCell(headRow, "Audit Date Time");
						headRow.CloseRegion();

						headRow.OpenRegion(113);
						AddHeadCell(headRow, "Audit Action");
						headRow.CloseRegion();

						headRow.OpenRegion(118);
						AddHeadCell(headRow, "Operator Name");
						headRow.CloseRegion();

						headRow.OpenRegion(123);
						// Null text leaves the header cell empty above the button column.
						AddHeadCell(headRow, null);
						headRow.CloseRegion();
					}));
					head.CloseComponent();
				}));
				table.CloseComponent();

				table.OpenComponent<BSTableBody>(126);
				table.AddAttribute(127, "ChildContent", (RenderFragment)(body =>
				{
					foreach (var item in AuditDetailsList)
					{
						body.OpenComponent<BSTableRow>(128);
						// Row colour follows AuditColor, for example Delete rows use Color.Danger.
						body.AddAttribute(129, "Color", AuditColor(item));
						body.AddAttribute(130, "ChildContent", (RenderFragment)(row => BuildAuditRow(row, item)));
						body.CloseComponent();
					}
				}));
				table.CloseComponent();
			}));
			col.CloseComponent();

			col.CloseElement();
			col.CloseElement();
		}

		/// <summary>
		/// The ChildContent attribute is added only when text is present, so a null caption gives
		/// an empty cell.
		/// </summary>
		private static void AddHeadCell(RenderTreeBuilder headRow, string? text)
		{
			headRow.OpenComponent<BSTableHeadCell>(0);
			headRow.AddAttribute(1, "scope", "col");
			if (text != null)
			{
				headRow.AddAttribute(2, "ChildContent", (RenderFragment)(cell => cell.AddContent(3, text)));
			}
			headRow.CloseComponent();
		}

		private void BuildAuditRow(RenderTreeBuilder row, AuditDetails item)
		{
			row.OpenComponent<BSTableCell>(131);
			row.AddAttribute(132, "ChildContent", (RenderFragment)(cell => cell.AddContent(133, item.Audit.AuditDateTime)));
			row.CloseComponent();

			row.OpenComponent<BSTableCell>(135);
			// Prefers the free-text Action and falls back to the enum name when it is null or
			// empty.
			row.AddAttribute(136, "ChildContent", (RenderFragment)(cell =>
				cell.AddContent(137, string.IsNullOrEmpty(item.Audit.Action) ? item.Audit.AuditAction.ToString() : item.Audit.Action)));
			row.CloseComponent();

			row.OpenComponent<BSTableCell>(139);
			row.AddAttribute(140, "ChildContent", (RenderFragment)(cell => cell.AddContent(141, item.Audit.OperatorName)));
			row.CloseComponent();

			row.OpenComponent<BSTableCell>(143);
			row.AddAttribute(144, "ChildContent", (RenderFragment)(cell =>
			{
				cell.OpenComponent<BSButton>(145);
				// Opens the shared modal for this row's audit key; this needs the reference
				// captured during an earlier render.
				cell.AddAttribute(146, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _quickViewModal!.Show(item.Audit.UniqueKey)));
				cell.AddAttribute(147, "ChildContent", (RenderFragment)(button => button.AddContent(148, " Quick View ")));
				cell.CloseComponent();

				cell.OpenElement(150, "a");
				cell.AddAttribute(151, "class", "btn btn-primary m-1");
				// Relative link built from the audit key re-encoded as a short GUID.
				cell.AddAttribute(152, "href", "audit/" + item.Audit.UniqueKey.ToShortGuid());
				cell.AddContent(153, "View Details");
				cell.CloseElement();
			}));
			row.CloseComponent();
		}

		private void UpdateSelected()
		{
			// ExecuteSearch is not awaited here, so this re-render shows the old rows;
			// ExecuteSearch re-renders again itself once a successful response arrives.
			ExecuteSearch();
			InvokeAsync(StateHasChanged);
		}
		private string BuildPagedAuditUrl()
		{
			// Names match only in this exact casing; any other value gives an empty URL.
			var urlToBuild = AuditTypeId switch
			{
				"Cardholder" => $"/ui/audit/cardholder/{_uniqueKey}?Page={_activePageIndex}",
				"Credential" => $"/ui/audit/credential/{_uniqueKey}?Page={_activePageIndex}",
				"Hardware" => $"/ui/audit/hardware/{_uniqueKey}?Page={_activePageIndex}",
				_ => string.Empty
			};

			if (FilterSelections.Any())
			{
				// Flurl writes one auditAction entry per selected value, so an empty selection
				// sends no filter at all.
				urlToBuild = urlToBuild.SetQueryParam("auditAction", FilterSelections);
			}

			return urlToBuild;
		}

		private int _activePageIndex = 1;

		/// <summary>
		/// Converts between the pager's zero-based index and the server's one-based Page: pager
		/// index 2 stores 3 and requests Page=3.
		/// </summary>
		private int ActivePageIndex
		{
			get => _activePageIndex - 1;
			set
			{
				_activePageIndex = value + 1;
				// Every page change starts a new request; the setter does not wait for it.
				ExecuteSearch();
			}
		}
		/// <summary>
		/// Refreshed from each successful response and bound to the pager's PageCount.
		/// </summary>
		int totalNumberOfPages;

		private async Task ExecuteSearch()
		{
			var urlToGet = BuildPagedAuditUrl();

			// Fetches one page for the current record, page and filter.
			var response = await HttpClient.GetAsync<PagedJSendResponse>(urlToGet);

			// On failure the previous rows and page count remain on screen.
			if (response.IsSuccess())
			{
				totalNumberOfPages = response.TotalNumberOfPages;
				AuditDetailsList = response.Deserialize<List<AuditDetails>>();

				await InvokeAsync(StateHasChanged);
			}
		}


		/// <summary>
		/// Runs whenever route parameters change, so moving to another record reloads the summary
		/// and history.
		/// </summary>
		protected override async Task OnParametersSetAsync()
		{
			// The loading flag stays set until LoadingFinished, keeping BuildRenderTree at the
			// Loading component meanwhile.
			LoadState.LoadingStarted();

			// Turns the short-GUID route id back into a Guid for the API URLs.
			_uniqueKey = new ShortGuid(Id).Guid;

			if (AuditTypeId == "Credential")
			{
				var credential = await HttpClient.GetJsendAsync($"/api/v2/credential/{_uniqueKey}");
				if (credential.IsSuccess())
				{
					_credential = credential.Deserialize<Credential>();
				}
			}

			if (AuditTypeId == "Cardholder")
			{
				var cardholder = await HttpClient.GetJsendAsync($"/api/v2/cardholder/{_uniqueKey}");
				if (cardholder.IsSuccess())
				{
					_cardholder = cardholder.Deserialize<Cardholder>();
				}
			}

			// Awaited here, unlike the pager and button paths, so the first page is in place
			// before loading ends.
			await ExecuteSearch();

			LoadState.LoadingFinished();

			await base.OnParametersSetAsync();
		}
		/// <summary>
		/// Maps actions to table CSS classes: Add and Edit to success, Delete to danger, Execute to
		/// warning; Retrieve, None and a null detail get an empty string.
		/// </summary>
		private string GetCssTableRowColor(AuditDetails detail)
		{
			if (detail == null) return string.Empty;
			return detail.Audit.AuditAction switch
			{
				AuditAction.Add => "table-success",
				AuditAction.Edit => "table-success",
				AuditAction.Delete => "table-danger",
				AuditAction.Execute => "table-warning",
				_ => string.Empty
			};
		}

		/// <summary>
		/// Same mapping as GetCssTableRowColor but as BlazorStrap colours, with NoColor for
		/// Retrieve, None and null.
		/// </summary>
		private Color AuditColor(AuditDetails detail)
		{
			if (detail == null) return Color.NoColor;
			return detail.Audit.AuditAction switch
			{
				AuditAction.Add => Color.Info,
				AuditAction.Edit => Color.Info,
				AuditAction.Delete => Color.Danger,
				AuditAction.Execute => Color.Warning,
				_ => Color.NoColor
			};
		}
	}
}
