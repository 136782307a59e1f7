/*
 * Renders the access level list page. After loading finishes it checks the current user's
 * ViewPersonnel right, then shows a header with an add button, a filter card, paging controls, the
 * filtered access levels as either cards or a striped table, a second pager and the add dialog.
 * OnInitializedAsync retrieves the user info from storage and then lets the injected view model
 * initialise inside the shared LoadState task. BuildRenderTree draws the page content only once
 * that state no longer reports loading. Filter, page, page size and view mode values are two-way
 * bound straight to view model properties, so the view model owns all list state and this class
 * forwards events to it. Search goes to the view model's Search, Refresh reruns its Reset under a
 * new load task, and a completed add from the captured AddAccessLevel component triggers
 * ForceRefresh.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Flex.Shared.DataObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Pages.AccessLevels;

/// <summary>
/// Authorize requires an authenticated user before the page is shown. The finer check against the
/// ViewPersonnel right happens inside BuildRenderTree once loading ends, and the page renders
/// inside MainLayout.
/// </summary>
[Authorize]
[Route("/accesslevels")]
[Layout(typeof(Components.Layout.MainLayout))]
public class Index : LoadableComponent
{
    /// <summary>
    /// View model that holds the list state used here: search criteria, the assignable and security
    /// level filters, paging values, the card/table toggle, the filtered results and the time
    /// schedule name lookup. The markup binds to these properties directly and writes user changes
    /// back into them.
    /// </summary>
    [Inject] private ViewModels.AccessLevelsViewModel DataContext { get; set; }

    /// <summary>
    /// Storage cache from which OnInitializedAsync retrieves the current user's info before the
    /// view model is initialised.
    /// </summary>
    [Inject] private Services.Abstractions.IStorageCaching Storage { get; set; }

    /// <summary>
    /// Stays null until OnInitializedAsync retrieves it. While it is null the page renders NoAccess
    /// instead of the list, so an empty retrieval hides all content.
    /// </summary>
    private Flex.Client.DataObjects.Privileges.UserInfo _userInfo;
    /// <summary>
    /// Reference to the add dialog, assigned through AddComponentReferenceCapture at the end of
    /// BuildRenderTree. It is set only after a full render, which is also the only render that
    /// contains the Add button, so OnAddAccessLevel can rely on it.
    /// </summary>
    private Flex.Client.Components.AccessLevels.AddAccessLevel _addAccessLevel;

    /// <summary>
    /// Builds the page on each render. The integer passed to each Open/Add call is a sequence
    /// number that the Blazor diff uses to match frames between renders. Each one must stay a
    /// literal that is unique and constant for its position, including inside the loops below.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The Loading component is output first and unconditionally. It therefore receives the
        // current LoadState on every render, both during the initial load and during a Refresh.
        __builder.OpenComponent<Flex.Client.Components.Framework.Loading>(0);
        __builder.AddAttribute(1, "LoadState", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Flex.Client.Services.Abstractions.LoadState>(LoadState));
        __builder.CloseComponent();

        // Read once so that the pattern test below works on a single value of the property.
        var state = LoadState;

        // The property pattern also fails when the state is null. In that case, and while a load
        // task runs, only the Loading component is output.
        if (state is { IsLoading: false })
        {
            // Access check: missing user info or a false ViewPersonnel entry renders NoAccess and
            // returns early, so nothing below is built, including the add dialog. The indexer
            // result is unboxed to bool, so the entry must hold a boolean value.
            if (_userInfo is null || !(bool)_userInfo[Flex.Client.DataObjects.Privileges.UserRights.ViewPersonnel])
            {
                __builder.OpenComponent<Flex.Client.Components.Framework.NoAccess>(2);
                __builder.CloseComponent();
                return;
            }

            // Page container. The header carries the title and a green button whose click opens
            // the add dialog.
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "container-fluid py-4 px-4");
            __builder.OpenComponent<Components.Shared.PageHeader>(5);
            __builder.AddAttribute(6, "Title", "Access Levels");
            __builder.AddAttribute(7, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<BlazorStrap.BSButton>(8);
                __builder2.AddAttribute(9, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.Color>(BlazorStrap.Color.Success));
                __builder2.AddAttribute(10, "Class", "ml-2");
                // Clicking calls OnAddAccessLevel, which shows the AddAccessLevel dialog captured
                // further down.
                __builder2.AddAttribute(11, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnAddAccessLevel)));
                __builder2.AddAttribute(12, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(13, "Add Access Level");
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(14, "\r\n            \r\n            ");
            // Filter card. OnSearch forwards the typed text to the view model, and OnReset
            // (labelled Refresh) reloads under a load task. SearchCriteria is two-way bound to
            // DataContext.Criteria, so the text box and the name and description highlighting
            // below share one value.
            __builder.OpenComponent<Components.Shared.FilterCard>(15);
            __builder.AddAttribute(16, "SearchMessage", "Find an access level:");
            __builder.AddAttribute(17, "Placeholder", "Enter a access level to look it up");
            __builder.AddAttribute(18, "OnSearch", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(EventCallback.Factory.Create<System.String>(this, OnSearch)));
            __builder.AddAttribute(19, "ResetText", "Refresh");
            __builder.AddAttribute(20, "OnReset", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(EventCallback.Factory.Create(this, OnReset)));
            __builder.AddAttribute(21, "SearchCriteria", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(DataContext.Criteria));
            // Each edit of the criteria text is written back into DataContext.Criteria through
            // this inferred callback.
            __builder.AddAttribute(22, "SearchCriteriaChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => DataContext.Criteria = __value, DataContext.Criteria))));
            __builder.AddAttribute(23, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Flex.Client.Components.Shared.FilterCardItem>(24);
                __builder2.AddAttribute(25, "Description", "Assignable");
                __builder2.AddAttribute(26, "ChildContent", (RenderFragment)((__builder3) => {
                    // Combo box over the AssignableFilters pairs. Key is the text shown, and the
                    // nullable bool Value of the chosen pair is written to DataContext.Assignable.
                    // ValueExpression lets the component identify the bound property.
                    __builder3.OpenComponent<DxComboBox<KeyValuePair<string, bool?>, bool?>>(27);
                    __builder3.AddAttribute(28, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<System.String, System.Nullable<System.Boolean>>>>(DataContext.AssignableFilters));
                    __builder3.AddAttribute(29, "TextFieldName", "Key");
                    __builder3.AddAttribute(30, "ValueFieldName", "Value");
                    __builder3.AddAttribute(31, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Boolean>>(DataContext.Assignable));
                    __builder3.AddAttribute(32, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Nullable<System.Boolean>>>(EventCallback.Factory.Create<System.Nullable<System.Boolean>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => DataContext.Assignable = __value, DataContext.Assignable))));
                    __builder3.AddAttribute(33, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.Nullable<System.Boolean>>>)(() => DataContext.Assignable));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(34, "\r\n                ");
                __builder2.OpenComponent<Flex.Client.Components.Shared.FilterCardItem>(35);
                __builder2.AddAttribute(36, "Description", "Security Level");
                __builder2.AddAttribute(37, "ChildContent", (RenderFragment)((__builder3) => {
                    // Same pattern for the security level filter. It binds the nullable
                    // SecurityLevel value of the SecurityLevelFilters entries to
                    // DataContext.SelectedSecurityLevel.
                    __builder3.OpenComponent<DxComboBox<KeyValuePair<string, SecurityLevel?>, SecurityLevel?>>(38);
                    __builder3.AddAttribute(39, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<System.String, System.Nullable<Flex.Shared.DataObjects.SecurityLevel>>>>(DataContext.SecurityLevelFilters));
                    __builder3.AddAttribute(40, "TextFieldName", "Key");
                    __builder3.AddAttribute(41, "ValueFieldName", "Value");
                    __builder3.AddAttribute(42, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<Flex.Shared.DataObjects.SecurityLevel>>(DataContext.SelectedSecurityLevel));
                    __builder3.AddAttribute(43, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Nullable<Flex.Shared.DataObjects.SecurityLevel>>>(EventCallback.Factory.Create<System.Nullable<Flex.Shared.DataObjects.SecurityLevel>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => DataContext.SelectedSecurityLevel = __value, DataContext.SelectedSecurityLevel))));
                    __builder3.AddAttribute(44, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.Nullable<Flex.Shared.DataObjects.SecurityLevel>>>)(() => DataContext.SelectedSecurityLevel));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();

            // Read once so that the pagers above and below the list compute the same page count
            // within one render.
            var filteredCount = DataContext.FilteredCount;

            __builder.OpenElement(45, "div");
            __builder.AddAttribute(46, "class", "flex-row media-body align-items-center border-bottom mb-3 pb-1");
            __builder.OpenElement(47, "div");
            __builder.AddAttribute(48, "class", "float-left");
            __builder.OpenComponent<DxPager>(49);
            // Ceiling division for the page count. With 23 matches and a page size of 10 this is
            // (23 + 9) / 10 = 3 pages; 20 matches give 2 and 0 matches give 0. PageSize must be
            // positive, or the integer division throws.
            __builder.AddAttribute(50, "PageCount", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>((filteredCount + DataContext.PageSize - 1) / DataContext.PageSize));
            // The active page index is two-way bound, so moving the pager writes
            // DataContext.ActivePageIndex directly. Any slicing of the results by page is left to
            // the view model.
            __builder.AddAttribute(51, "ActivePageIndex", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(DataContext.ActivePageIndex));
            __builder.AddAttribute(52, "ActivePageIndexChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Int32>>(EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => DataContext.ActivePageIndex = __value, DataContext.ActivePageIndex))));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(53, "\r\n                ");
            __builder.OpenElement(54, "div");
            __builder.AddAttribute(55, "class", "d-flex justify-content-end");
            __builder.OpenElement(56, "div");
            __builder.AddAttribute(57, "class", "form-group form-inline mb-0 mr-2");
            __builder.OpenComponent<BlazorStrap.BSLabel>(58);
            __builder.AddAttribute(59, "Class", "mr-2");
            __builder.AddAttribute(60, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.AddContent(61, "Page Size:");
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(62, "\r\n                        ");
            // Page size picker over DataContext.PageSizes. A new choice is written to
            // DataContext.PageSize, and the page count above changes on the next render.
            __builder.OpenComponent<DxComboBox<System.Int32, System.Int32>>(63);
            __builder.AddAttribute(64, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<System.Int32>>(DataContext.PageSizes));
            __builder.AddAttribute(65, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(DataContext.PageSize));
            __builder.AddAttribute(66, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Int32>>(EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => DataContext.PageSize = __value, DataContext.PageSize))));
            __builder.AddAttribute(67, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.Int32>>)(() => DataContext.PageSize));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(68, "\r\n                    ");
            __builder.OpenComponent<BlazorStrap.BSButton>(69);
            __builder.AddAttribute(70, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.Color>(BlazorStrap.Color.Link));
            // These two link buttons form a toggle. This list button carries the active class when
            // CardView is false, and the grid button below carries it when CardView is true. Each
            // click only sets CardView, and the re-render then takes the matching branch below.
            __builder.AddAttribute(71, "Class", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(DataContext.CardView ? "mr-2 tool" : "mr-2 tool active"));
            __builder.AddAttribute(72, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, p => DataContext.CardView = false)));
            __builder.AddAttribute(73, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(74, "<i class=\"fad fa-list\"></i>");
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(75, "\r\n                    ");
            __builder.OpenComponent<BlazorStrap.BSButton>(76);
            __builder.AddAttribute(77, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.Color>(BlazorStrap.Color.Link));
            __builder.AddAttribute(78, "Class", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(DataContext.CardView ? "mr-2 tool active" : "mr-2 tool"));
            __builder.AddAttribute(79, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, p => DataContext.CardView = true)));
            __builder.AddAttribute(80, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(81, "<i class=\"fad fa-th\"></i>");
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();

            // Empty results show NoSearchResults with the current criteria. Otherwise CardView
            // chooses between cards and the table, and both branches list Filtered ordered by
            // Name.
            if (!DataContext.Filtered.Any())
            {
                // Shows the current criteria with the item label "access levels" so the message
                // names what was searched.
                __builder.OpenComponent<Components.Shared.NoSearchResults>(82);
                __builder.AddAttribute(83, "SearchCriteria", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(DataContext.Criteria));
                __builder.AddAttribute(84, "ItemsName", "access levels");
                __builder.CloseComponent();
            }
            else if (DataContext.CardView)
            {
                __builder.OpenComponent<BlazorStrap.BSRow>(85);
                __builder.AddAttribute(86, "ChildContent", (RenderFragment)((__builder2) => {
                    // One responsive column per access level: four per row on large and
                    // extra-large screens (3 of 12 units), three on medium, and two on small.
                    foreach (var group in DataContext.Filtered.OrderBy(p => p.Name))
                    {
                        __builder2.OpenComponent<BlazorStrap.BSCol>(87);
                        __builder2.AddAttribute(88, "XL", "3");
                        __builder2.AddAttribute(89, "LG", "3");
                        __builder2.AddAttribute(90, "MD", "4");
                        __builder2.AddAttribute(91, "SM", "6");
                        __builder2.AddAttribute(92, "Class", "mb-4");
                        __builder2.AddAttribute(93, "ChildContent", (RenderFragment)((__builder3) => {
                            __builder3.OpenElement(94, "a");
                            // Each card is wrapped in a link to /accesslevels/ followed by the
                            // short form of its UniqueKey; the table rows use the same URL.
                            __builder3.AddAttribute(95, "href", "/accesslevels/" + group.UniqueKey.ToShortGuid());
                            __builder3.AddAttribute(96, "style", "text-decoration: none");
                            __builder3.OpenComponent<Components.Shared.Card>(97);
                            __builder3.AddAttribute(98, "Class", "hoverable border-secondary m-2");
                            __builder3.AddAttribute(99, "ChildContent", (RenderFragment)((__builder4) => {
                                __builder4.OpenComponent<BlazorStrap.BSCard>(100);
                                __builder4.AddAttribute(101, "CardType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.CardType>(BlazorStrap.CardType.Header));
                                __builder4.AddAttribute(102, "ChildContent", (RenderFragment)((__builder5) => {
                                    // The name is highlighted against the search criteria and
                                    // emitted as a MarkupString, so the returned text is inserted
                                    // as raw HTML rather than encoded. The fallback text appears
                                    // only when HighlightHtml returns null.
                                    __builder5.AddContent(103, (MarkupString)(group.Name.HighlightHtml(DataContext.Criteria) ?? "Name has not been assigned"));
                                }));
                                __builder4.CloseComponent();
                                __builder4.AddMarkupContent(104, "\r\n                                    ");
                                __builder4.OpenComponent<BlazorStrap.BSCard>(105);
                                __builder4.AddAttribute(106, "CardType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.CardType>(BlazorStrap.CardType.Body));
                                // CanAssign is compared with true. Both false and null therefore
                                // give the red left border and the tooltip saying the level cannot
                                // be assigned, and only true gives the green border and an empty
                                // tooltip.
                                __builder4.AddAttribute(107, "Class", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(group.CanAssign == true ? "border-success border-left pl-0" : "border-danger border-left pl-0"));
                                __builder4.AddAttribute(108, "style", "border-width: medium !important");
                                __builder4.AddAttribute(109, "ChildContent", (RenderFragment)((__builder5) => {
                                    __builder5.OpenComponent<BlazorStrap.BSRow>(110);
                                    __builder5.AddAttribute(111, "Class", "px-3");
                                    __builder5.AddAttribute(112, "ChildContent", (RenderFragment)((__builder6) => {
                                        __builder6.OpenElement(113, "div");
                                        __builder6.AddAttribute(114, "class", "px-1 text-truncate");
                                        __builder6.AddAttribute(115, "title", group.CanAssign == true ? string.Empty : "Access level cannot be assigned");
                                        __builder6.OpenElement(116, "span");
                                        __builder6.AddAttribute(117, "class", "fa-layers fa-fw fa-4x");
                                        __builder6.AddMarkupContent(118, "<i class=\"fa-duotone fa-folder\" data-fa-transform=\"shrink-2 left-2 down-2\"></i>\r\n                                                    ");
                                        __builder6.OpenElement(119, "i");
                                        // The colour of the small square on the folder icon marks
                                        // the type: blue for Escort and green for every other
                                        // type. The table rows use the same rule.
                                        __builder6.AddAttribute(120, "class", "fa-solid fa-square " + (group.GroupType == AccessLevelType.Escort ? "text-blue" : "text-green"));
                                        __builder6.AddAttribute(121, "data-fa-transform", "shrink-6 up-3 right-3");
                                        __builder6.CloseElement();
                                        __builder6.AddMarkupContent(122, "\r\n                                                    <i class=\"fa-duotone fa-lock fa-inverse\" data-fa-transform=\"shrink-9 up-3 right-3\"></i>");
                                        __builder6.CloseElement();
                                        __builder6.CloseElement();
                                        __builder6.AddMarkupContent(123, "\r\n                                            ");
                                        __builder6.OpenElement(124, "div");
                                        __builder6.AddAttribute(125, "class", "px-1");
                                        // The description heading is written only when there is
                                        // text, and it is highlighted and inserted as raw HTML the
                                        // same way as the name.
                                        if (!string.IsNullOrEmpty(group.Description))
                                        {
                                            __builder6.OpenElement(126, "h4");
                                            __builder6.AddAttribute(127, "class", "mb-2 border-bottom text-truncate");
                                            __builder6.AddContent(128, (MarkupString)(group.Description.HighlightHtml(DataContext.Criteria)));
                                            __builder6.CloseElement();
                                        }
                                        // Security level, escort requirement, default schedule and
                                        // time frame are shown on a card only for Escort-type
                                        // access levels. The table view shows its security level
                                        // column for every row.
                                        if (group.GroupType == AccessLevelType.Escort)
                                        {
                                            __builder6.OpenElement(129, "p");
                                            __builder6.AddAttribute(130, "class", "mb-1 text-truncate");
                                            __builder6.AddAttribute(131, "title", "Security Level");
                                            __builder6.AddMarkupContent(132, "<i class=\"fa-duotone fa-shield-keyhole mr-2\"></i>\r\n                                                        ");
                                            __builder6.AddContent(133, group.SecurityLevel);
                                            __builder6.AddMarkupContent(134, " security level\r\n                                                    ");
                                            __builder6.CloseElement();
                                            __builder6.AddMarkupContent(135, "\r\n                                                    ");
                                            __builder6.OpenElement(136, "p");
                                            __builder6.AddAttribute(137, "class", "mb-1 text-truncate");
                                            __builder6.AddAttribute(138, "title", "Escort Requirement");
                                            __builder6.AddMarkupContent(139, "<i class=\"fa-duotone fa-people-simple mr-2\"></i>\r\n                                                        ");
                                            // Three-way mapping: IsAnEscort and RequiresAnEscort
                                            // each get their own wording, and every other Escort
                                            // value reads as not requiring an escort.
                                            __builder6.AddContent(140,
                                                group.Escort == Flex.Client.DataObjects.Hardware.Enumerations.Escort.IsAnEscort
                                                ? "Is an escort"
                                                : group.Escort == Flex.Client.DataObjects.Hardware.Enumerations.Escort.RequiresAnEscort
                                                ? "Requires an escort"
                                                : "Does not require an escort"
                                            );
                                            __builder6.CloseElement();
                                            // The schedule line is skipped when
                                            // DefaultTimeSchedule has no entry in TimeSchedules,
                                            // so an unmatched key is never shown raw.
                                            if (DataContext.TimeSchedules.TryGetValue(group.DefaultTimeSchedule, out var name))
                                            {
                                                __builder6.OpenElement(141, "p");
                                                __builder6.AddAttribute(142, "class", "text-truncate");
                                                __builder6.AddAttribute(143, "title", "Default Time Schedule");
                                                __builder6.AddMarkupContent(144, "<i class=\"fa-duotone fa-timer mr-2\"></i>\r\n                                                            ");
                                                __builder6.AddContent(145, name);
                                                __builder6.CloseElement();
                                            }
                                            // The time frame appears only when both dates are set.
                                            // A single set date shows nothing, and
                                            // ToShortDateString formats both dates with the
                                            // current culture.
                                            if (group.Activation.HasValue && group.Deactivation.HasValue)
                                            {
                                                __builder6.OpenElement(146, "p");
                                                __builder6.AddAttribute(147, "class", "text-truncate");
                                                __builder6.AddAttribute(148, "title", "Time frame");
                                                __builder6.AddMarkupContent(149, "<i class=\"fa-duotone fa-calendar-days mr-2\"></i>\r\n                                                            ");
                                                __builder6.AddContent(150, group.Activation.Value.ToShortDateString());
                                                __builder6.AddContent(151, " - ");
                                                __builder6.AddContent(152, group.Deactivation.Value.ToShortDateString());
                                                __builder6.CloseElement();
                                            }
                                        }
                                        __builder6.CloseElement();
                                    }));
                                    __builder5.CloseComponent();
                                }));
                                __builder4.CloseComponent();
                            }));
                            __builder3.CloseComponent();
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }
                }));
                __builder.CloseComponent();
            }
            else
            {
                // Table view with seven columns in a fixed order: type icon, name link,
                // description, security level, default schedule, activation and deactivation.
                // Header cells and body cells must be kept in the same order.
                __builder.OpenComponent<BlazorStrap.BSTable>(153);
                __builder.AddAttribute(154, "Class", "search-result");
                __builder.AddAttribute(155, "IsStriped", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                __builder.AddAttribute(156, "ChildContent", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<BlazorStrap.BSTableHead>(157);
                    __builder2.AddAttribute(158, "ChildContent", (RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<BlazorStrap.BSTableRow>(159);
                        __builder3.AddAttribute(160, "ChildContent", (RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<BlazorStrap.BSTableHeadCell>(161);
                            __builder4.AddAttribute(162, "scope", "col");
                            __builder4.AddAttribute(163, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.AddContent(164, "Type");
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(165, "\r\n                            ");
                            __builder4.OpenComponent<BlazorStrap.BSTableHeadCell>(166);
                            __builder4.AddAttribute(167, "scope", "col");
                            __builder4.AddAttribute(168, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.AddContent(169, "Name");
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(170, "\r\n                            ");
                            __builder4.OpenComponent<BlazorStrap.BSTableHeadCell>(171);
                            __builder4.AddAttribute(172, "scope", "col");
                            __builder4.AddAttribute(173, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.AddContent(174, "Description");
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(175, "\r\n                            ");
                            __builder4.OpenComponent<BlazorStrap.BSTableHeadCell>(176);
                            __builder4.AddAttribute(177, "scope", "col");
                            __builder4.AddAttribute(178, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.AddContent(179, "Security Level");
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(180, "\r\n                            ");
                            __builder4.OpenComponent<BlazorStrap.BSTableHeadCell>(181);
                            __builder4.AddAttribute(182, "scope", "col");
                            __builder4.AddAttribute(183, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.AddContent(184, "Default Time Schedule");
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(185, "\r\n                            ");
                            __builder4.OpenComponent<BlazorStrap.BSTableHeadCell>(186);
                            __builder4.AddAttribute(187, "scope", "col");
                            __builder4.AddAttribute(188, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.AddContent(189, "Activation");
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(190, "\r\n                            ");
                            __builder4.OpenComponent<BlazorStrap.BSTableHeadCell>(191);
                            __builder4.AddAttribute(192, "scope", "col");
                            __builder4.AddAttribute(193, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.AddContent(194, "Deactivation");
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(195, "\r\n                    ");
                    __builder2.OpenComponent<BlazorStrap.BSTableBody>(196);
                    __builder2.AddAttribute(197, "ChildContent", (RenderFragment)((__builder3) => {
                        // One row per access level, using the same source and name sort as the
                        // card view.
                        foreach (var item in DataContext.Filtered.OrderBy(p => p.Name))
                        {
                            __builder3.OpenComponent<BlazorStrap.BSTableRow>(198);
                            __builder3.AddAttribute(199, "ChildContent", (RenderFragment)((__builder4) => {
                                __builder4.OpenElement(200, "td");
                                __builder4.OpenElement(201, "span");
                                __builder4.AddAttribute(202, "class", "fa-layers fa-fw");
                                __builder4.OpenElement(203, "i");
                                // Same type colour rule as the cards: blue for Escort, green
                                // otherwise.
                                __builder4.AddAttribute(204, "class", "fa-solid fa-square " + (item.GroupType == AccessLevelType.Escort ? "text-blue" : "text-green"));
                                __builder4.CloseElement();
                                __builder4.AddMarkupContent(205, "\r\n                                        <i class=\"fa-duotone fa-lock fa-inverse\" data-fa-transform=\"shrink-4\"></i>");
                                __builder4.CloseElement();
                                __builder4.CloseElement();
                                __builder4.AddMarkupContent(206, "\r\n                                ");
                                __builder4.OpenElement(207, "td");
                                __builder4.OpenElement(208, "a");
                                // The name links to the same detail URL as the cards. The
                                // null-conditional call skips highlighting when Name is null,
                                // whereas the card view calls HighlightHtml on the name directly.
                                __builder4.AddAttribute(209, "href", "/accesslevels/" + item.UniqueKey.ToShortGuid());
                                __builder4.AddContent(210, (MarkupString)(item.Name?.HighlightHtml(DataContext.Criteria)));
                                __builder4.CloseElement();
                                __builder4.CloseElement();
                                __builder4.AddMarkupContent(211, "\r\n                                ");
                                __builder4.OpenElement(212, "td");
                                // The description is highlighted and inserted as raw HTML like the
                                // name, and a null description skips the call.
                                __builder4.AddContent(213, (MarkupString)(item.Description?.HighlightHtml(DataContext.Criteria)));
                                __builder4.CloseElement();
                                __builder4.AddMarkupContent(214, "\r\n                                ");
                                __builder4.OpenElement(215, "td");
                                // This column sits under the Security Level header and shows the
                                // security level, the same value the card view shows.
                                __builder4.AddContent(216, item.SecurityLevel);
                                __builder4.CloseElement();
                                __builder4.AddMarkupContent(217, "\r\n                                ");
                                __builder4.OpenElement(218, "td");
                                // An unmatched schedule key leaves the cell empty rather than
                                // showing the key itself.
                                if (DataContext.TimeSchedules.TryGetValue(item.DefaultTimeSchedule, out var name))
                                {
                                    __builder4.OpenElement(219, "span");
                                    __builder4.AddContent(220, name);
                                    __builder4.CloseElement();
                                }
                                __builder4.CloseElement();
                                __builder4.AddMarkupContent(221, "\r\n                                ");
                                __builder4.OpenElement(222, "td");
                                // Activation and Deactivation are passed as objects, so each shows
                                // its default ToString text instead of the short date used on the
                                // cards. An unset value leaves the cell empty.
                                __builder4.AddContent(223, item.Activation);
                                __builder4.CloseElement();
                                __builder4.AddMarkupContent(224, "\r\n                                ");
                                __builder4.OpenElement(225, "td");
                                __builder4.AddContent(226, item.Deactivation);
                                __builder4.CloseElement();
                            }));
                            __builder3.CloseComponent();
                        }
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }

            // The bottom bar repeats the pager and the page size picker. It is bound to the same
            // view model properties and the same filteredCount, so both bars show the same state
            // after every render.
            __builder.OpenElement(227, "div");
            __builder.AddAttribute(228, "class", "flex-row");
            __builder.OpenElement(229, "div");
            __builder.AddAttribute(230, "class", "float-left");
            __builder.OpenComponent<DxPager>(231);
            __builder.AddAttribute(232, "PageCount", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>((filteredCount + DataContext.PageSize - 1) / DataContext.PageSize));
            __builder.AddAttribute(233, "ActivePageIndex", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(DataContext.ActivePageIndex));
            __builder.AddAttribute(234, "ActivePageIndexChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Int32>>(EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => DataContext.ActivePageIndex = __value, DataContext.ActivePageIndex))));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(235, "\r\n                ");
            __builder.OpenElement(236, "div");
            __builder.AddAttribute(237, "class", "float-right");
            __builder.OpenElement(238, "div");
            __builder.AddAttribute(239, "class", "form-group form-inline");
            __builder.OpenComponent<BlazorStrap.BSLabel>(240);
            __builder.AddAttribute(241, "Class", "mr-2");
            __builder.AddAttribute(242, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.AddContent(243, "Page Size:");
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(244, "\r\n                        ");
            // Same page size binding as the top picker, so changing either one updates both on the
            // next render.
            __builder.OpenComponent<DxComboBox<System.Int32, System.Int32>>(245);
            __builder.AddAttribute(246, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<System.Int32>>(DataContext.PageSizes));
            __builder.AddAttribute(247, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(DataContext.PageSize));
            __builder.AddAttribute(248, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Int32>>(EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => DataContext.PageSize = __value, DataContext.PageSize))));
            __builder.AddAttribute(249, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.Int32>>)(() => DataContext.PageSize));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // The add dialog is rendered only on full renders, past the loading and access checks.
            // It is opened through its Show method, and its AccessLevelAdded callback runs the
            // handler of the same name here, which refreshes the list.
            __builder.OpenComponent<Flex.Client.Components.AccessLevels.AddAccessLevel>(250);
            __builder.AddAttribute(251, "AccessLevelAdded", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Flex.Client.DataObjects.Hardware.CreateAccessLevelGroup>>(EventCallback.Factory.Create<Flex.Client.DataObjects.Hardware.CreateAccessLevelGroup>(this, AccessLevelAdded)));
            // Stores the rendered dialog instance in _addAccessLevel, which OnAddAccessLevel uses.
            __builder.AddComponentReferenceCapture(252, (__value) => {
                _addAccessLevel = (Flex.Client.Components.AccessLevels.AddAccessLevel)__value;
            });
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// Runs the first load inside LoadState so the Loading component can track it. Progress is set
    /// to 0 of 3, and retrieving the user info raises it to 1.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadState.StartTaskAsync(
            async task =>
            {
                // Max tasks to complete
                task.ProgressMax = 3;

                // Set the current progress
                task.ProgressValue = 0;

                // 1st milestone
                _userInfo = await Storage.Retrieve<Flex.Client.DataObjects.Privileges.UserInfo>();

                // Update current progress
                task.ProgressValue += 1;

                // The view model receives the same task object, so any progress beyond the first
                // step is reported through it.
                await DataContext.Initialize(task);
            }
        );
    }

    /// <summary>
    /// Passes the search text straight to the view model. This method starts no load task of its
    /// own, unlike Refresh.
    /// </summary>
    private Task OnSearch(string search)
    {
        return DataContext.Search(search);
    }

    /// <summary>
    /// Refresh handler: it starts a new load task with a maximum of 4 and progress 0 and hands it
    /// to the view model's Reset. The user info is not retrieved again, so the value from the first
    /// load is kept.
    /// </summary>
    private async Task OnReset()
    {
        await LoadState.StartTaskAsync(
            async task =>
            {
                // Max tasks to complete
                task.ProgressMax = 4;

                // Set the current progress
                task.ProgressValue = 0;

                await DataContext.Reset(task);
            }
        );
    }

    /// <summary>
    /// Opens the add dialog through the captured reference. The only caller is the header button,
    /// which exists only in renders that also capture the reference.
    /// </summary>
    private Task OnAddAccessLevel()
    {
        return _addAccessLevel.Show();
    }

    /// <summary>
    /// Called by the dialog after an access level is created. The created group is not used here;
    /// instead the list is rebuilt through the view model's ForceRefresh.
    /// </summary>
    private Task AccessLevelAdded(CreateAccessLevelGroup group)
    {
        return DataContext.ForceRefresh();
    }
}
