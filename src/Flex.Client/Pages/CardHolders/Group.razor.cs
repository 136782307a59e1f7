/*
 * Renders a cardholder group page with two parts: a side summary of the group's name, description,
 * member count and default access level groups, and a main card that either searches the group's
 * members or edits the group. On initialization it reads user rights and search types from
 * storage. Load then fetches the group and its default access level groups and runs the first
 * member search. EnableEditMode resets the pending add and remove selections and builds the list
 * of assignable groups. Save then sends the name and description, the removals and the additions,
 * in that order. Paging, member removal and the add-member modal each refresh shared fields such
 * as SearchResults and personnelGroup before re-rendering.
 */
using System.Linq.Expressions;
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using DevExpress.Blazor;
using Flex.Client.Components.Cardholders;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Layout;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.CardholderSearch;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Flurl;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Pages.CardHolders
{
	/// <summary>
	/// Any authenticated user can reach the route. The finer ViewPersonnel check happens in
	/// BuildRenderTree, which shows NoAccess instead of the page when that right is missing or no
	/// user info was stored.
	/// </summary>
	[Authorize]
	[Route("/cardholder/group/{Id}")]
	[Layout(typeof(MainLayout))]
	public class Group : LoadableComponent
	{
		/// <summary>
		/// Access level groups clicked for removal while editing. Badges compare them by UniqueKey,
		/// and Save sends their keys. Reset to an empty list each time EnableEditMode enters edit
		/// mode.
		/// </summary>
		private List<AccessLevelGroup> accessLevelGroupsToRemove = new List<AccessLevelGroup>();
		/// <summary>
		/// Selection bound two-way to the multi-select list box. Save posts their keys and appends
		/// them to accessLevelGroups when the post succeeds.
		/// </summary>
		private IEnumerable<AccessLevelGroup> accessLevelGroupsToAdd = new List<AccessLevelGroup>();

		[Inject]
		private IAlertMixins Mixins { get; set; }

		[Inject]
		private IStorageCaching _storage { get; set; }
		[Inject]
		private ILogger<Group> Logger { get; set; }
		[Inject]
		private HttpClient HttpClient { get; set; }
		/// <summary>
		/// Set by the component reference capture in BuildRenderTree. The add button calls Show on
		/// it, so it only exists after a render that got past the loading and access checks.
		/// </summary>
		private Components.Cardholders.AddCardholderGroupMember _addMemberModal;

		/// <summary>
		/// Route value, converted to a ShortGuid in Load; the group endpoints are called with its
		/// Guid.
		/// </summary>
		[Parameter]
		public string? Id { get; set; }

		/// <summary>
		/// Current text of the access level filter box, written by OnTextChanged.
		/// </summary>
		private string Filter = string.Empty;
		/// <summary>
		/// Bound to the Order combo box, which offers only Ascending and Descending.
		/// </summary>
		private string SortOrder = "Ascending";
		/// <summary>
		/// Switches RenderGroupCard between the search view and the edit form. Set by
		/// EnableEditMode, cleared by Save and by the cancel button.
		/// </summary>
		private bool editMode;
		/// <summary>
		/// Guards Save against re-entry and swaps the save button for a spinner while its requests
		/// run.
		/// </summary>
		private bool saving;
		private bool deleting;

		/// <summary>
		/// Always emits the Loading component first. Rendering then stops while loading is in
		/// progress, so nothing below reads personnelGroup before Load has filled it.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Loading>(0);
			builder.AddAttribute(1, "LoadStateProvider", LoadStateProvider);
			builder.CloseComponent();

			if (LoadStateProvider == null || LoadStateProvider.IsLoading) return;

			// Casts the stored ViewPersonnel entry to bool; a missing user record also counts as
			// no access.
			if (_userInfo == null || !(bool)_userInfo[UserRights.ViewPersonnel])
			{
				builder.OpenComponent<NoAccess>(2);
				builder.CloseComponent();
				return;
			}

			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "d-flex py-2 px-2");

			builder.OpenComponent<BSCol>(5);
			builder.AddAttribute(6, "XS", "3");
			builder.AddAttribute(7, "Class", "pt-3");
			builder.AddAttribute(8, "ChildContent", (RenderFragment)(sideColumn =>
			{
				sideColumn.OpenComponent<BSRow>(9);
				sideColumn.AddAttribute(10, "Class", "pt-4");
				sideColumn.AddAttribute(11, "ChildContent", (RenderFragment)(sideRow =>
				{
					sideRow.OpenComponent<BSCol>(12);
					sideRow.AddAttribute(13, "Class", "d-flex justify-content-center");
					sideRow.AddAttribute(14, "ChildContent", (RenderFragment)(centered =>
					{
						centered.OpenComponent<BSTag>(15);
						centered.AddAttribute(16, "TagType", TagType.Division);
						centered.AddAttribute(17, "Class", "pt-4");
						centered.AddAttribute(18, "ChildContent", (RenderFragment)RenderGroupSummary);
						centered.CloseComponent();
					}));
					sideRow.CloseComponent();
				}));
				sideColumn.CloseComponent();
			}));
			builder.CloseComponent();

			// Sequence numbers must stay fixed for each source position so the renderer can diff
			// between renders. They need not be contiguous, which is why this branch starts at its
			// own range.
			builder.OpenComponent<BSCol>(67);
			builder.AddAttribute(68, "XS", "9");
			builder.AddAttribute(69, "ChildContent", (RenderFragment)(mainColumn =>
			{
				mainColumn.OpenComponent<BSRow>(70);
				mainColumn.AddAttribute(71, "Class", "mt-3 mb-3");
				mainColumn.AddAttribute(72, "ChildContent", (RenderFragment)(mainRow =>
				{
					mainRow.OpenComponent<BSCol>(73);
					mainRow.AddAttribute(74, "XS", "12");
					mainRow.AddAttribute(75, "ChildContent", (RenderFragment)(cardColumn =>
					{
						cardColumn.OpenComponent<BSCard>(76);
						cardColumn.AddAttribute(77, "Color", BlazorStrap.Color.Dark);
						cardColumn.AddAttribute(78, "Class", "py-2 px-4 mb-4 border border-tertiary");
						cardColumn.AddAttribute(79, "ChildContent", (RenderFragment)RenderGroupCard);
						cardColumn.CloseComponent();
					}));
					mainRow.CloseComponent();
				}));
				mainColumn.CloseComponent();
			}));
			builder.CloseComponent();

			builder.CloseElement();

			// The add-member modal sits outside the layout div. When it reports a change, the page
			// reloads the group and reruns the search so MemberCount and the results include the
			// new members.
			builder.OpenComponent<AddCardholderGroupMember>(217);
			builder.AddAttribute(218, "Data", personnelGroup);
			builder.AddAttribute(219, "DataChanged", EventCallback.Factory.Create(this, async () =>
			{
				await Load();
				await InvokeAsync(StateHasChanged);
			}));
			builder.AddComponentReferenceCapture(220, value => _addMemberModal = (AddCardholderGroupMember)value);
			builder.CloseComponent();
		}

		/// <summary>
		/// Builds the side column: an icon, the name and description, the member count, and the
		/// default access level names. Uses null-conditional access because personnelGroup may
		/// still be null if the group request failed.
		/// </summary>
		private void RenderGroupSummary(RenderTreeBuilder builder)
		{
			builder.OpenComponent<BSRow>(19);
			builder.AddAttribute(20, "ChildContent", (RenderFragment)(row =>
			{
				row.OpenComponent<BSCol>(21);
				row.AddAttribute(22, "Class", "text-center");
				row.AddAttribute(23, "ChildContent", (RenderFragment)(col =>
				{
					col.AddMarkupContent(24, "<i class=\"fad fa-users fa-5x\"></i>");
				}));
				row.CloseComponent();
			}));
			builder.CloseComponent();

			builder.OpenComponent<BSRow>(26);
			builder.AddAttribute(27, "Class", "mt-2");
			builder.AddAttribute(28, "ChildContent", (RenderFragment)(row =>
			{
				row.OpenComponent<BSCol>(29);
				row.AddAttribute(30, "Class", "text-center");
				row.AddAttribute(31, "ChildContent", (RenderFragment)(col =>
				{
					col.OpenElement(32, "h2");
					col.OpenElement(33, "b");
					col.AddContent(34, personnelGroup?.Name);
					col.CloseElement();
					col.CloseElement();

					col.OpenElement(36, "span");
					col.AddAttribute(37, "class", "small d-block mt-1");
					col.AddContent(38, personnelGroup?.Description);
					col.CloseElement();
				}));
				row.CloseComponent();
			}));
			builder.CloseComponent();

			builder.OpenComponent<BSRow>(40);
			builder.AddAttribute(41, "Class", "mt-4");
			builder.AddAttribute(42, "ChildContent", (RenderFragment)(row =>
			{
				row.OpenComponent<BSCol>(43);
				row.AddAttribute(44, "ChildContent", (RenderFragment)(col =>
				{
					col.AddMarkupContent(45, "<h2 class=\"font-medium blue-dot\">Cardholders</h2>");
					col.OpenComponent<BSTag>(46);
					col.AddAttribute(47, "TagType", TagType.Division);
					col.AddAttribute(48, "Class", "text-left pl-5");
					col.AddAttribute(49, "ChildContent", (RenderFragment)(tag =>
					{
						tag.OpenElement(50, "span");
						tag.AddAttribute(51, "class", "small d-block mt-1");
						// Humanizer pluralises with a numeric count: 1 gives "1 Cardholder", 3
						// gives "3 Cardholders", and a null group shows "0 Cardholders".
						tag.AddContent(52, "Cardholder".ToQuantity(personnelGroup?.MemberCount ?? 0, ShowQuantityAs.Numeric));
						tag.CloseElement();
					}));
					col.CloseComponent();
				}));
				row.CloseComponent();
			}));
			builder.CloseComponent();

			// Skipped until the default access level request has succeeded. An empty list still
			// shows the heading with no names under it.
			if (accessLevelGroups != null)
			{
				builder.OpenComponent<BSRow>(53);
				builder.AddAttribute(54, "Class", "mt-4");
				builder.AddAttribute(55, "ChildContent", (RenderFragment)(row =>
				{
					row.OpenComponent<BSCol>(56);
					row.AddAttribute(57, "ChildContent", (RenderFragment)(col =>
					{
						col.AddMarkupContent(58, "<h2 class=\"font-medium blue-dot\">Default Access Level</h2>");
						col.OpenComponent<BSTag>(59);
						col.AddAttribute(60, "TagType", TagType.Division);
						col.AddAttribute(61, "Class", "text-left pl-5");
						col.AddAttribute(62, "ChildContent", (RenderFragment)(tag =>
						{
							// Each span reuses sequence 63 inside the loop, and no key is set, so
							// the renderer matches the names by position.
							foreach (var accessLevelGroup in accessLevelGroups)
							{
								tag.OpenElement(63, "span");
								tag.AddAttribute(64, "class", "small d-block mt-1");
								tag.AddContent(65, accessLevelGroup.Name);
								tag.CloseElement();
							}
						}));
						col.CloseComponent();
					}));
					row.CloseComponent();
				}));
				builder.CloseComponent();
			}
		}

		/// <summary>
		/// Builds the main card. The header shows the name and description, or nothing while
		/// editing. The button bar offers save and cancel in edit mode, and edit and add members
		/// otherwise. Below the header come the edit form or the filter card, then the paged member
		/// results, and in edit mode the access level editor.
		/// </summary>
		private void RenderGroupCard(RenderTreeBuilder builder)
		{
			builder.OpenElement(80, "div");
			builder.AddAttribute(81, "class", "row pr-2");

			builder.OpenElement(82, "div");
			builder.AddAttribute(83, "class", "col");
			if (!editMode)
			{
				builder.OpenElement(84, "h2");
				builder.AddAttribute(85, "class", "mt-2");
				builder.AddContent(86, personnelGroup?.Name);
				builder.CloseElement();

				builder.OpenElement(88, "h5");
				builder.AddAttribute(89, "class", "mt-2");
				builder.AddContent(90, personnelGroup?.Description);
				builder.CloseElement();
			}
			builder.CloseElement();

			builder.OpenElement(92, "div");
			builder.AddAttribute(93, "class", "d-flex justify-content-end mt-1 mb-1");
			if (editMode)
			{
				if (saving)
				{
					// While saving, a spinner button with no handler replaces the save button, so
					// a second click cannot start another Save.
					builder.AddMarkupContent(94, "<button type=\"button\" class=\"btn btn-link text-success\"><span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span></button>");
				}
				else
				{
					builder.OpenElement(95, "button");
					builder.AddAttribute(96, "type", "button");
					builder.AddAttribute(97, "class", "btn btn-link text-success");
					builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
					builder.AddMarkupContent(99, "<i class=\"far fa-save mr-1\"></i>");
					builder.CloseElement();
				}

				builder.OpenElement(100, "button");
				builder.AddAttribute(101, "type", "button");
				builder.AddAttribute(102, "class", "btn btn-link text-danger");
				// Cancel only clears editMode; no request is sent.
				builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => editMode = false));
				builder.AddMarkupContent(104, "<i class=\"fas fa-times\"></i>");
				builder.CloseElement();
			}
			else
			{
				builder.OpenElement(105, "button");
				builder.AddAttribute(106, "type", "button");
				builder.AddAttribute(107, "class", "btn btn-link");
				builder.AddAttribute(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EnableEditMode));
				builder.AddMarkupContent(109, "<i class=\"fas fa-pencil-alt\"></i>");
				builder.CloseElement();

				builder.OpenElement(110, "button");
				builder.AddAttribute(111, "type", "button");
				builder.AddAttribute(112, "class", "btn btn-link");
				builder.AddAttribute(113, "title", "Add cardholders");
				// Opens the add-member modal captured in BuildRenderTree.
				builder.AddAttribute(114, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _addMemberModal.Show()));
				builder.AddMarkupContent(115, "<i class=\"far fa-plus ml-1\"></i>");
				builder.CloseElement();
			}
			builder.CloseElement();

			builder.CloseElement();

			if (editMode)
			{
				builder.OpenComponent<DxFormLayout>(116);
				builder.AddAttribute(117, "ChildContent", (RenderFragment)(layout =>
				{
					layout.OpenComponent<DxFormLayoutItem>(118);
					layout.AddAttribute(119, "Caption", "Name");
					layout.AddAttribute(120, "ColSpanMd", 12);
					layout.AddAttribute(121, "Template", (RenderFragment<object>)(context => field =>
					{
						field.OpenComponent<DxTextBox>(122);
						// Two-way binding written out by hand: Text feeds the value in,
						// TextChanged writes edits straight into personnelGroup, and
						// TextExpression lets the form identify the bound field.
						field.AddAttribute(123, "Text", personnelGroup.Name);
						field.AddAttribute(124, "TextChanged", EventCallback.Factory.Create<string>(this, value => personnelGroup.Name = value));
						field.AddAttribute(125, "TextExpression", (Expression<Func<string>>)(() => personnelGroup.Name));
						field.CloseComponent();
					}));
					layout.CloseComponent();

					layout.OpenComponent<DxFormLayoutItem>(127);
					layout.AddAttribute(128, "Caption", "Description");
					layout.AddAttribute(129, "ColSpanMd", 12);
					layout.AddAttribute(130, "Template", (RenderFragment<object>)(context => field =>
					{
						field.OpenComponent<DxTextBox>(131);
						field.AddAttribute(132, "Text", personnelGroup.Description);
						field.AddAttribute(133, "TextChanged", EventCallback.Factory.Create<string>(this, value => personnelGroup.Description = value));
						field.AddAttribute(134, "TextExpression", (Expression<Func<string>>)(() => personnelGroup.Description));
						field.CloseComponent();
					}));
					layout.CloseComponent();
				}));
				builder.CloseComponent();
			}
			else
			{
				// Search box: OnSearch starts a new search from page one. SearchCriteria keeps the
				// text so that paging can repeat the same query.
				builder.OpenComponent<FilterCard>(135);
				builder.AddAttribute(136, "SearchMessage", "Find a person:");
				builder.AddAttribute(137, "Placeholder", "Enter a person to look it up");
				builder.AddAttribute(138, "OnSearch", EventCallback.Factory.Create<string>(this, OnSearch));
				builder.AddAttribute(139, "SearchCriteria", SearchCriteria);
				builder.AddAttribute(140, "SearchCriteriaChanged", EventCallback.Factory.Create<string>(this, value => SearchCriteria = value));
				builder.AddAttribute(141, "ChildContent", (RenderFragment)(filter =>
				{
					filter.OpenComponent<FilterCardItem>(142);
					filter.AddAttribute(143, "Description", "Field");
					filter.AddAttribute(144, "ChildContent", (RenderFragment)(item =>
					{
						item.OpenComponent<DxComboBox<SearchType, SearchType>>(145);
						// SearchTypes comes from storage at initialization; the selected item's
						// Token becomes the field query parameter.
						item.AddAttribute(146, "Data", SearchTypes);
						item.AddAttribute(147, "TextFieldName", "Name");
						item.AddAttribute(148, "Value", SelectedSearchType);
						item.AddAttribute(149, "ValueChanged", EventCallback.Factory.Create<SearchType>(this, value => SelectedSearchType = value));
						item.AddAttribute(150, "ValueExpression", (Expression<Func<SearchType>>)(() => SelectedSearchType));
						item.CloseComponent();
					}));
					filter.CloseComponent();

					filter.OpenComponent<FilterCardItem>(152);
					filter.AddAttribute(153, "Description", "Order");
					filter.AddAttribute(154, "ChildContent", (RenderFragment)(item =>
					{
						item.OpenComponent<DxComboBox<string, string>>(155);
						item.AddAttribute(156, "Data", new[] { "Ascending", "Descending" });
						item.AddAttribute(157, "Value", SortOrder);
						item.AddAttribute(158, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SortOrder = value));
						item.AddAttribute(159, "ValueExpression", (Expression<Func<string>>)(() => SortOrder));
						item.CloseComponent();
					}));
					filter.CloseComponent();
				}));
				builder.CloseComponent();
			}

			// Results appear only outside edit mode and after at least one successful search. The
			// table is skipped when Data is null or empty, while the pager below still renders.
			if (!editMode && SearchResults != null)
			{
				builder.OpenComponent<BSRow>(160);
				builder.AddAttribute(161, "Class", "px-2");
				builder.AddAttribute(162, "ChildContent", (RenderFragment)(row =>
				{
					if (SearchResults.Result != null && SearchResults.Result.Data != null && SearchResults.Result.Data.Any())
					{
						row.OpenComponent<BSTable>(163);
						row.AddAttribute(164, "Class", "search-result");
						row.AddAttribute(165, "IsStriped", true);
						row.AddAttribute(166, "ChildContent", (RenderFragment)(table =>
						{
							table.AddMarkupContent(167, "<thead><tr><th scope=\"col\"></th><th scope=\"col\">Name</th><th scope=\"col\">Groups</th><th scope=\"col\">Department</th><th scope=\"col\">Title</th><th scope=\"col\">Credentials</th><th scope=\"col\">Action</th></tr></thead>");
							table.OpenElement(168, "tbody");
							foreach (var cardholder in SearchResults.Result.Data)
							{
								table.OpenComponent<SearchResultRow>(169);
								table.AddAttribute(170, "Data", cardholder);
								table.AddAttribute(171, "AdditionalActions", (RenderFragment)(actions =>
								{
									actions.OpenComponent<BSDropdownItem>(172);
									actions.AddAttribute(173, "IsDivider", true);
									actions.CloseComponent();

									actions.OpenComponent<BSDropdownItem>(175);
									// The lambda captures this row's cardholder, so each dropdown
									// removes its own member.
									actions.AddAttribute(176, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveCardholder(cardholder.UniqueKey)));
									actions.AddAttribute(177, "ChildContent", (RenderFragment)(text => text.AddContent(178, "Remove from group")));
									actions.CloseComponent();
								}));
								table.CloseComponent();
							}
							table.CloseElement();
						}));
						row.CloseComponent();
					}
				}));
				builder.CloseComponent();

				builder.OpenElement(179, "div");
				builder.AddAttribute(180, "class", "d-flex flex-row media-body justify-content-start align-items-center");
				builder.OpenComponent<DxPager>(181);
				builder.AddAttribute(182, "CollapseButtonCount", "10");
				// PageCount comes from the server result. The pager works with zero-based indexes,
				// while _activePageIndex stores a one-based page.
				builder.AddAttribute(183, "PageCount", SearchResults.Result.TotalNumberOfPages);
				builder.AddAttribute(184, "PageCountChanged", EventCallback.Factory.Create<int>(this, value => SearchResults.Result.TotalNumberOfPages = value));
				builder.AddAttribute(185, "ActivePageIndex", ActivePageIndex);
				// Changing page repeats the last SearchCriteria with isNew false, so the chosen
				// page is kept instead of being reset to one.
				builder.AddAttribute(186, "ActivePageIndexChanged", EventCallback.Factory.Create<int>(this, async value =>
				{
					ActivePageIndex = value;
					await ExecuteSearch(SearchCriteria, false);
				}));
				builder.CloseComponent();
				builder.CloseElement();
			}

			if (editMode)
			{
				builder.OpenElement(187, "div");
				builder.AddAttribute(188, "class", "mb-3 px-3");

				// Each current group toggles membership of accessLevelGroupsToRemove on click. Red
				// badges with a trash icon mark groups pending removal; blue ones stay.
				if (accessLevelGroups.Any())
				{
					builder.AddMarkupContent(189, "<h6 class=\"mb-2\">Current Access Level Groups</h6>");
					builder.AddMarkupContent(190, "<div class=\"mb-1\"><small>Click to remove</small></div>");

					foreach (var accessLevelGroup in accessLevelGroups)
					{
						// Membership is tested by UniqueKey, while the click handlers add and
						// remove the same instance taken from accessLevelGroups.
						if (accessLevelGroupsToRemove.Any(p => p.UniqueKey == accessLevelGroup.UniqueKey))
						{
							builder.OpenElement(191, "span");
							builder.AddAttribute(192, "class", "access-levels badge badge-danger pointer mr-1");
							builder.AddAttribute(193, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => accessLevelGroupsToRemove.Remove(accessLevelGroup)));
							builder.AddMarkupContent(194, "<i class=\"fas fa-trash-alt mr-1\"></i> ");
							builder.AddContent(195, accessLevelGroup.Name);
							builder.CloseElement();
						}
						else
						{
							builder.OpenElement(196, "span");
							builder.AddAttribute(197, "class", "access-levels badge badge-primary pointer mr-1");
							builder.AddAttribute(198, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => accessLevelGroupsToRemove.Add(accessLevelGroup)));
							builder.AddContent(199, accessLevelGroup.Name);
							builder.CloseElement();
						}
					}
				}

				// Set by EnableEditMode from storage. The list box then shows
				// _filteredAccessLevelGroups, which leaves out groups already assigned.
				if (availableAccessLevels != null)
				{
					builder.OpenComponent<DxTextBox>(200);
					builder.AddAttribute(201, "CssClass", "w-100 mt-2");
					builder.AddAttribute(202, "NullText", "Enter text to search");
					builder.AddAttribute(203, "Text", Filter);
					builder.AddAttribute(204, "TextChanged", EventCallback.Factory.Create<string>(this, OnTextChanged));
					builder.AddAttribute(205, "TextExpression", (Expression<Func<string>>)(() => Filter));
					builder.CloseComponent();

					builder.OpenComponent<DxListBox<AccessLevelGroup, AccessLevelGroup>>(206);
					builder.AddAttribute(207, "style", "max-height: 232px");
					builder.AddAttribute(208, "CssClass", "mt-2");
					builder.AddAttribute(209, "Data", _filteredAccessLevelGroups);
					builder.AddAttribute(210, "TextFieldName", "Name");
					builder.AddAttribute(211, "ShowCheckboxes", true);
					builder.AddAttribute(212, "SelectionMode", ListBoxSelectionMode.Multiple);
					// Virtual render mode draws only the visible rows of the list, which is capped
					// at 232 pixels high.
					builder.AddAttribute(213, "ListRenderMode", ListRenderMode.Virtual);
					builder.AddAttribute(214, "Values", accessLevelGroupsToAdd);
					builder.AddAttribute(215, "ValuesChanged", EventCallback.Factory.Create<IEnumerable<AccessLevelGroup>>(this, value => accessLevelGroupsToAdd = value));
					builder.AddAttribute(216, "ValuesExpression", (Expression<Func<IEnumerable<AccessLevelGroup>>>)(() => accessLevelGroupsToAdd));
					builder.CloseComponent();
				}

				builder.CloseElement();
			}
		}

		/// <summary>
		/// Marks loading so BuildRenderTree shows only the Loading component. It then reads user
		/// rights and search types from storage, picks the first search type as the default, and
		/// awaits Load before clearing the loading state.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			await base.OnInitializedAsync();
			LoadState.LoadingStarted();

			// Get user's privileges
			_userInfo = await _storage.Retrieve<UserInfo>(false);
			SearchTypes = await _storage.Retrieve<SearchType[]>(false);
			SelectedSearchType = SearchTypes.FirstOrDefault();

			await Load();
			LoadState.LoadingFinished();
		}

		/// <summary>
		/// Fetches the group, and only when that succeeds fetches its default access level groups;
		/// a failed call leaves the previous values in place. The member search runs either way but
		/// returns early when no group is loaded.
		/// </summary>
		private async Task Load()
		{
			// Implicit conversion from the route string to ShortGuid.
			ShortGuid cardholderGroupId = Id;

			var response = await HttpClient.GetJsendAsync($"/api/v2/cardholder/group/{cardholderGroupId.Guid}");

			if (response.IsSuccess())
			{
				personnelGroup = response.Deserialize<Flex.Shared.DataObjects.PersonnelGroup>();

				response = await HttpClient.GetJsendAsync($"/api/v2/cardholder/group/{cardholderGroupId.Guid}/defaultaccesslevelgroups");

				if (response.IsSuccess())
				{
					accessLevelGroups = response.Deserialize<List<AccessLevelGroup>>();
				}
			}

			// isNew true resets paging, so a reload after adding members starts again from page
			// one.
			await ExecuteSearch(SearchCriteria, true);
		}

		/// <summary>
		/// Zero-based view of the one-based _activePageIndex, for the pager. For example, pager
		/// index 2 stores 3, ActivePageIndex reads 2 again, and ExecuteSearch sends page=3.
		/// </summary>
		private int ActivePageIndex
		{
			get => _activePageIndex - 1;
			set
			{
				// Setting the index only records the page. The pager callback then awaits the
				// search for that page, and the page re-renders once it completes.
				_activePageIndex = value + 1;
			}
		}
		/// <summary>
		/// Group currently shown. Load and a successful Update replace it, and the edit form text
		/// boxes change it in place.
		/// </summary>
		private Flex.Shared.DataObjects.PersonnelGroup personnelGroup;
		/// <summary>
		/// Default access level groups of this group; null until the default access level request
		/// succeeds.
		/// </summary>
		private List<AccessLevelGroup> accessLevelGroups;
		/// <summary>
		/// All access level groups read from storage when edit mode starts; null before that.
		/// </summary>
		private AccessLevelGroup[] availableAccessLevels;
		/// <summary>
		/// Deferred LINQ query over availableAccessLevels. It is re-evaluated each time the list
		/// box enumerates it, so it reflects accessLevelGroups as it stands at that moment.
		/// </summary>
		private IEnumerable<AccessLevelGroup> _filteredAccessLevelGroups;
		/// <summary>
		/// One-based page number: starts at 1, and every new search resets it to 1.
		/// </summary>
		private int _activePageIndex = 1;

		/// <summary>
		/// Returns at once if already editing, so a second click does not wipe pending selections.
		/// Otherwise it clears those selections and loads all access level groups from storage. It
		/// offers only assignable groups not yet linked, then turns on edit mode.
		/// </summary>
		private async Task EnableEditMode()
		{
			if (editMode) return;

			accessLevelGroupsToRemove = new List<AccessLevelGroup>();
			accessLevelGroupsToAdd = new List<AccessLevelGroup>();

			availableAccessLevels = await _storage.Retrieve<AccessLevelGroup[]>(false);
			// Matches by UniqueKey, so an assigned group is hidden even when the stored copy is a
			// different instance.
			_filteredAccessLevelGroups = availableAccessLevels.Where(p => p.CanAssign == true && accessLevelGroups.All(a => a.UniqueKey != p.UniqueKey));

			editMode = true;
		}

		/// <summary>
		/// The saving flag stops overlapping runs. The order is: PUT the group, DELETE removed
		/// keys, POST added keys; each successful call updates the local accessLevelGroups list.
		/// Edit mode then ends and loading clears, whatever the outcomes.
		/// </summary>
		private async Task Save()
		{
			if (saving) return;

			saving = true;
			LoadState.LoadingStarted();

			// Update shows its own error on failure; the access level requests below run either
			// way.
			await Update();

			// Deferred projection: both Any and the request body enumerate the pending list as it
			// is at that time.
			var keysToRemove = accessLevelGroupsToRemove.Select(p => p.UniqueKey);

			if (keysToRemove.Any())
			{
				var response = await HttpClient.DeleteJSendAsync($"/api/v2/cardholder/group/{personnelGroup.UniqueKey}/defaultaccesslevelgroups", keysToRemove);

				if (response.IsSuccess())
				{
					foreach (var accessLevelGroup in accessLevelGroupsToRemove)
					{
						// Removes by instance, which works because the badge clicks put instances
						// from accessLevelGroups itself into the pending list.
						accessLevelGroups.Remove(accessLevelGroup);
					}
				}
			}

			var keysToAdd = accessLevelGroupsToAdd.Select(p => p.UniqueKey);

			if (keysToAdd.Any())
			{
				var response = await HttpClient.PostJSendAsync($"/api/v2/cardholder/group/{personnelGroup.UniqueKey}/defaultaccesslevelgroups", keysToAdd);

				if (response.IsSuccess())
				{
					foreach (var accessLevelGroup in accessLevelGroupsToAdd)
					{
						// Appends the instances chosen in the list box, which come from
						// availableAccessLevels.
						accessLevelGroups.Add(accessLevelGroup);
					}
				}
			}

			saving = false;
			editMode = false;

			LoadState.LoadingFinished();
		}

		/// <summary>
		/// PUTs the whole group object. On success it replaces personnelGroup with the server's
		/// copy so later requests use the returned values. On failure it shows the response as an
		/// error and returns false.
		/// </summary>
		private async Task<bool> Update()
		{
			var response = await HttpClient.PutJSendAsync($"/api/v2/cardholder/group/{personnelGroup.UniqueKey}", personnelGroup);

			if (response.IsSuccess())
			{
				personnelGroup = response.Deserialize<Flex.Shared.DataObjects.PersonnelGroup>();
				return true;
			}
			else
			{
				Mixins.DisplayError(response);
				return false;
			}
		}

		#region Search Card
		/// <summary>
		/// Starts empty so the combo box has data before storage answers.
		/// </summary>
		private IEnumerable<SearchType> SearchTypes = Array.Empty<SearchType>();
		private SearchType SelectedSearchType;
		/// <summary>
		/// Last text from the filter card; paging reuses it for every page request.
		/// </summary>
		private string SearchCriteria;
		/// <summary>
		/// Latest successful search response; a failed search leaves the previous result displayed.
		/// </summary>
		private SearchModel SearchResults;
		/// <summary>
		/// User rights read from storage; BuildRenderTree indexes them by UserRights keys.
		/// </summary>
		private UserInfo _userInfo;

		/// <summary>
		/// Runs a fresh search from page one, then queues a re-render so the new results show.
		/// </summary>
		private async Task OnSearch(string search)
		{
			await ExecuteSearch(search, true);
			await InvokeAsync(StateHasChanged);
		}

		/// <summary>
		/// Builds the personnel query from the selected field token, the search text, the one-based
		/// page and the group key, so only this group's members are listed. Example: isNew true
		/// sets _activePageIndex to 1, ActivePageIndex reads 0, and the query sends page=1.
		/// </summary>
		private async Task ExecuteSearch(string search, bool isNew)
		{
			if (isNew) _activePageIndex = 1;

			// Returns before any request when the group did not load; the page reset above still
			// applies.
			if (personnelGroup == null) return;

			var url = $"/ui/personnel"
				.SetQueryParam("field", SelectedSearchType.Token)
				.SetQueryParam("search", search)
				.SetQueryParam("page", ActivePageIndex + 1)
				.SetQueryParam("groupId", personnelGroup.UniqueKey);

			var response = await HttpClient.GetJsendAsync(url);

			if (response.IsSuccess())
			{
				SearchResults = response.Deserialize<SearchModel>();
			}
		}

		/// <summary>
		/// Asks whether the group's default access levels should also be taken from the cardholder,
		/// then deletes the membership with that choice as a query flag. On success it drops the
		/// row from the current results and decrements MemberCount locally instead of rerunning the
		/// search.
		/// </summary>
		private async Task RemoveCardholder(Guid? uniqueKey)
		{
			// Only a result Value of "true" counts as yes. Any other result sends false and still
			// removes the member.
			bool removeAccessLevels = (await Mixins.Service.FireAsync(new SweetAlertOptions
			{
				Title = "Default access levels may exist for this group",
				Text = "Remove default access levels?",
				Icon = SweetAlertIcon.Question,
				ShowCancelButton = true,
				ConfirmButtonText = "Yes",
				CancelButtonText = "No"
			})).Value == "true";

			var url = $"/api/v2/cardholder/group/{personnelGroup.UniqueKey}/members"
				.SetQueryParam("removeDefaultAccessLevels", removeAccessLevels);

			// The endpoint takes an array of keys; a one-element array removes a single member.
			var response = await HttpClient.DeleteJSendAsync(url, new[] { uniqueKey });

			if (response.IsSuccess())
			{
				var cardholder = SearchResults.Result.Data.FirstOrDefault(p => p.UniqueKey == uniqueKey);

				if (cardholder != null)
				{
					SearchResults.Result.Data.Remove(cardholder);
					// Mirrors the server change so the summary count updates without reloading the
					// group.
					personnelGroup.MemberCount--;
					await InvokeAsync(StateHasChanged);
					Mixins.DisplayToast("Cardholder removed successfully ", null, SweetAlertIcon.Success);
				}
			}
			else
			{
				// The server's message is appended to the warning toast text.
				Mixins.DisplayToast("Oops...", "Something went wrong\r\n " + response.Message, SweetAlertIcon.Warning);
			}
		}
		#endregion

		/// <summary>
		/// Stores the filter text and rebuilds the list box source. Empty text shows every
		/// assignable, unassigned group. Otherwise the name or the description must contain the
		/// text, ignoring case; for example, "door" matches "Front Door".
		/// </summary>
		public void OnTextChanged(string text)
		{
			Filter = text;

			if (string.IsNullOrEmpty(text))
			{
				_filteredAccessLevelGroups = availableAccessLevels.Where(p => p.CanAssign == true && accessLevelGroups.All(a => a.UniqueKey != p.UniqueKey));
			}
			else
			{
				_filteredAccessLevelGroups = availableAccessLevels.Where(p => p.CanAssign == true && accessLevelGroups.All(a => a.UniqueKey != p.UniqueKey) && (p.Name.Contains(text, StringComparison.OrdinalIgnoreCase) || p.Description.Contains(text, StringComparison.OrdinalIgnoreCase)));
			}

			// Not awaited: this synchronous handler only queues the re-render.
			InvokeAsync(StateHasChanged);
		}
	}
}
