/*
 * Renders the authorized hardware page: a collapsible left panel with filter buttons and a
 * hardware tree, and a right-hand grid that shows widgets for the item picked in the tree. Picking
 * an item stores it in selectedItem and asks the widget provider to start polling for that item.
 * Widget and status events then arrive through two hubs and refresh the grid layout only when they
 * match the current selection and change something. Subscriptions are made in OnInitializedAsync
 * and removed in Dispose, which also stops polling. The render tree reads the fields open,
 * currentFilter, selectedItem and _userInfo, so changing any of them and re-rendering changes the
 * page.
 */
namespace Flex.Client.Pages.Hardware;

using System;
using System.Net.Http;
using System.Threading.Tasks;
using BlazorStrap;
using Components.Framework;
using Components.Hardware;
using Components.Layout;
using DataObjects.Hardware;
using DataObjects.Privileges;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Services;
using Services.Abstractions;

[Authorize]
[Layout(typeof(MainLayout))]
[Route("/hardware")]
public class Index : WidgetContainer
{
    /// <summary>
    /// Set to 9 while the side panel is open and 12 while it is closed; only Slide changes it.
    /// </summary>
    private int cols = 9;

    /// <summary>
    /// Loaded from storage during initialization; while it is null, or lacks the ViewHardware
    /// right, the page renders NoAccess instead of the layout.
    /// </summary>
    private UserInfo _userInfo;

    /// <summary>
    /// Item whose widgets are shown and polled. For children of a door or elevator this is a new
    /// item built from the parent's type and key, not the tree's own object.
    /// </summary>
    private HardwareTreeItem selectedItem;
    /// <summary>
    /// Filled by the component reference capture on the Tree, so it is null until the tree has
    /// rendered once.
    /// </summary>
    private Tree hardwareTree;

    /// <summary>
    /// Decides which filter button is drawn as Primary; starts at All so the tree begins
    /// unfiltered.
    /// </summary>
    private TreeFilters currentFilter = TreeFilters.All;

    /// <summary>
    /// Source of widget events and the polling lifecycle: Init, StartPolling and StopPolling are
    /// all driven from this page.
    /// </summary>
    [Inject] private IWidgetProvider _widgetProvider { get; set; }
    /// <summary>
    /// Turns a selected tree item into the widget fragment placed inside the grid.
    /// </summary>
    [Inject] private IDataTemplateRender _templateRender { get; set; }

    /// <summary>
    /// Used once in OnInitializedAsync to read the stored UserInfo.
    /// </summary>
    [Inject] private IStorageCaching _storage { get; set; }

    /// <summary>
    /// Passed to the grid initialization in OnAfterRenderAsync.
    /// </summary>
    [Inject] private ILogger<Index> _logger { get; set; }

    [Inject] private HttpClient _httpClient { get; set; }

    /// <summary>
    /// True while the left panel is shown. The close icon lives in the panel and the open icon in
    /// the right area, so exactly one of them is visible at a time.
    /// </summary>
    private bool open = true;

    /// <summary>
    /// Nine values exist, but only seven have buttons and arms in TreeFilter; Areas and ASSA reach
    /// neither.
    /// </summary>
    enum TreeFilters
    {
        All,
        Doors,
        TimeSchedules,
        InputPoints,
        OutputPoints,
        Readers,
        MPGs,
        Areas,
        ASSA
    }

    /// <summary>
    /// Sequence numbers are fixed constants tied to each position in the markup, so Blazor's diff
    /// can match frames between renders; they must stay literal and unique, even where the branches
    /// skip some.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Loading is emitted on every render, before any check, so the loading indicator can show
        // while the rest is held back.
        __builder.OpenComponent<Loading>(0);
        __builder.AddAttribute(1, "LoadStateProvider", LoadStateProvider);
        __builder.CloseComponent();

        // The property pattern also fails when LoadStateProvider is null, so nothing past the
        // indicator renders until a provider exists and reports it has finished loading.
        if (LoadStateProvider is {IsLoading: false})
        {
            // The indexer result is cast to bool, so a user without the ViewHardware right gets
            // the NoAccess component instead of the tree and grid.
            if (_userInfo == null || !(bool) _userInfo[UserRights.ViewHardware])
            {
                __builder.OpenComponent<NoAccess>(2);
                __builder.CloseComponent();
            }
            else
            {
                // Outer flex row holding the left panel (tree and filters) and the right area
                // (grid and widgets).
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "hardware-layout d-flex w-100 ml-0 mr-0");

                // The left panel is hidden with d-none rather than removed, so the Tree component
                // and its captured reference survive a collapse.
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class",
                    "flex-shrink-1 px-3 pt-5 position-relative " + (open ? "d-block" : "d-none"));
                __builder.AddMarkupContent(9, "<h2 class=\"blue-dot ml-2\">Hardware</h2>\r\n\r\n                ");
                __builder.OpenElement(10, "div");
                __builder.AddAttribute(11, "class", "w-100 py-2");

                // Seven filter buttons follow one pattern: an id btnN, a colour chosen from
                // currentFilter, a click that calls SetFilter, and a BSTooltip whose Target names
                // the same id.
                __builder.OpenComponent<BSButtonGroup>(13);
                __builder.AddAttribute(14, "Class", "d-flex");
                __builder.AddAttribute(15, "ChildContent", (RenderFragment) (__builder2 =>
                {
                    {
                        __builder2.OpenComponent<BSButton>(16);
                        __builder2.AddAttribute(17, "Id", "btn1");
                        __builder2.AddAttribute(18, "Class", "flex-fill");
                        // Only the button matching currentFilter gets Primary; with currentFilter
                        // Doors, btn2 is Primary and the other six are Secondary.
                        __builder2.AddAttribute(19, "Color",
                            currentFilter == TreeFilters.All ? Color.Primary : Color.Secondary);
                        // The callback is created with this as receiver, so after SetFilter
                        // returns the page re-renders and the button colours follow the new
                        // filter.
                        __builder2.AddAttribute(20, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => { SetFilter(TreeFilters.All); }));
                        __builder2.AddAttribute(21, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddContent(22, "All");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(23, "\r\n                        ");
                        // Target must match the Id given to the button above; renaming one without
                        // the other detaches the tooltip.
                        __builder2.OpenComponent<BSTooltip>(24);
                        __builder2.AddAttribute(25, "Target", "btn1");
                        __builder2.AddAttribute(26, "Placement", Placement.End);
                        __builder2.AddAttribute(27, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddContent(28, "All Hardware");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(29, "\r\n\r\n                        ");
                        __builder2.OpenComponent<BSButton>(30);
                        __builder2.AddAttribute(31, "Id", "btn2");
                        __builder2.AddAttribute(32, "Class", "flex-fill");
                        __builder2.AddAttribute(33, "Color",
                            currentFilter == TreeFilters.Doors ? Color.Primary : Color.Secondary);
                        __builder2.AddAttribute(34, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => { SetFilter(TreeFilters.Doors); }));
                        __builder2.AddAttribute(35, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddMarkupContent(36, "<img src=\"/assets/draravan/Door.png\" alt=\"Doors\">");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(37, "\r\n                        ");
                        __builder2.OpenComponent<BSTooltip>(38);
                        __builder2.AddAttribute(39, "Target", "btn2");
                        __builder2.AddAttribute(40, "Placement", Placement.End);
                        __builder2.AddAttribute(41, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddContent(42, "Doors");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(43, "\r\n\r\n                        ");
                        __builder2.OpenComponent<BSButton>(44);
                        __builder2.AddAttribute(45, "Id", "btn3");
                        __builder2.AddAttribute(46, "Class", "flex-fill");
                        __builder2.AddAttribute(47, "Color",
                            currentFilter == TreeFilters.TimeSchedules
                                ? Color.Primary
                                : Color.Secondary);
                        __builder2.AddAttribute(48, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => { SetFilter(TreeFilters.TimeSchedules); }));
                        __builder2.AddAttribute(49, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddMarkupContent(50,
                                    "<img src=\"/assets/draravan/Time Schedules.png\" alt=\"Time Schedules\">");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(51, "\r\n                        ");
                        __builder2.OpenComponent<BSTooltip>(52);
                        __builder2.AddAttribute(53, "Target", "btn3");
                        __builder2.AddAttribute(54, "Placement", Placement.End);
                        __builder2.AddAttribute(55, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddContent(56, "TimeSchedules");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(57, "\r\n\r\n                        ");
                        __builder2.OpenComponent<BSButton>(58);
                        __builder2.AddAttribute(59, "Id", "btn4");
                        __builder2.AddAttribute(60, "Class", "flex-fill");
                        __builder2.AddAttribute(61, "Color",
                            currentFilter == TreeFilters.InputPoints
                                ? Color.Primary
                                : Color.Secondary);
                        __builder2.AddAttribute(62, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => { SetFilter(TreeFilters.InputPoints); }));
                        __builder2.AddAttribute(63, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddMarkupContent(64, "<img src=\"/assets/draravan/MP.png\" alt=\"Inputs\">");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(65, "\r\n                        ");
                        __builder2.OpenComponent<BSTooltip>(66);
                        __builder2.AddAttribute(67, "Target", "btn4");
                        __builder2.AddAttribute(68, "Placement", Placement.End);
                        __builder2.AddAttribute(69, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddContent(70, "Input Points");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(71, "\r\n\r\n                        ");
                        __builder2.OpenComponent<BSButton>(72);
                        __builder2.AddAttribute(73, "Id", "btn5");
                        __builder2.AddAttribute(74, "Class", "flex-fill");
                        __builder2.AddAttribute(75, "Color",
                            currentFilter == TreeFilters.OutputPoints
                                ? Color.Primary
                                : Color.Secondary);
                        __builder2.AddAttribute(76, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => { SetFilter(TreeFilters.OutputPoints); }));
                        __builder2.AddAttribute(77, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddMarkupContent(78, "<img src=\"/assets/draravan/CP.png\" alt=\"Outputs\">");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(79, "\r\n                        ");
                        __builder2.OpenComponent<BSTooltip>(80);
                        __builder2.AddAttribute(81, "Target", "btn5");
                        __builder2.AddAttribute(82, "Placement", Placement.End);
                        __builder2.AddAttribute(83, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddContent(84, "Output Points");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(85, "\r\n\r\n                        ");
                        __builder2.OpenComponent<BSButton>(86);
                        __builder2.AddAttribute(87, "Id", "btn6");
                        __builder2.AddAttribute(88, "Class", "flex-fill");
                        __builder2.AddAttribute(89, "Color",
                            currentFilter == TreeFilters.Readers ? Color.Primary : Color.Secondary);
                        __builder2.AddAttribute(90, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => { SetFilter(TreeFilters.Readers); }));
                        __builder2.AddAttribute(91, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddMarkupContent(92, "<img src=\"/assets/draravan/Reader.png\" alt=\"Readers\">");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(93, "\r\n                        ");
                        __builder2.OpenComponent<BSTooltip>(94);
                        __builder2.AddAttribute(95, "Target", "btn6");
                        __builder2.AddAttribute(96, "Placement", Placement.End);
                        __builder2.AddAttribute(97, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddContent(98, "Readers");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(99, "\r\n\r\n                        ");
                        __builder2.OpenComponent<BSButton>(100);
                        __builder2.AddAttribute(101, "Id", "btn7");
                        __builder2.AddAttribute(102, "Class", "flex-fill");
                        __builder2.AddAttribute(103, "Color",
                            currentFilter == TreeFilters.MPGs ? Color.Primary : Color.Secondary);
                        __builder2.AddAttribute(104, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => { SetFilter(TreeFilters.MPGs); }));
                        __builder2.AddAttribute(105, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddMarkupContent(106, "<img src=\"/assets/draravan/MPG.png\" alt=\"Monitor Point Groups\">");
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(107, "\r\n                        ");
                        __builder2.OpenComponent<BSTooltip>(108);
                        __builder2.AddAttribute(109, "Target", "btn7");
                        __builder2.AddAttribute(110, "Placement", Placement.End);
                        __builder2.AddAttribute(111, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            {
                                __builder3.AddContent(112, "Monitor Point Groups");
                            }
                        }));
                        __builder2.CloseComponent();
                    }
                }));
                __builder.CloseComponent();

                __builder.CloseElement();
                __builder.AddMarkupContent(113, "\r\n\r\n                ");
                // Passes _userInfo down to the Tree and any descendants that take a cascading
                // UserInfo parameter.
                __builder.OpenComponent<CascadingValue<UserInfo>>(114);
                __builder.AddAttribute(115, "Value", _userInfo);
                __builder.AddAttribute(116, "ChildContent", (RenderFragment) (__builder2 =>
                {
                    {
                        __builder2.OpenComponent<Tree>(117);
                        // Tree selections go through TreeSelectionChanged; EventCallback
                        // re-renders this page after the handler finishes, which shows the widgets
                        // for the new selection.
                        __builder2.AddAttribute(118, "SelectionChanged",
                            EventCallback.Factory.Create<HardwareTreeItem>(this, TreeSelectionChanged));
                        // Stores the live Tree instance so SetFilter can assign its Filter
                        // directly.
                        __builder2.AddComponentReferenceCapture(119, (__value) =>
                        {
                            {
                                hardwareTree = (Tree) __value;
                            }
                        });
                        __builder2.CloseComponent();
                    }
                }));
                __builder.CloseComponent();
                __builder.AddMarkupContent(120, "\r\n\r\n                ");
                // Close control inside the panel; clicking it calls Slide, which flips open and
                // hides this whole panel.
                __builder.OpenElement(121, "div");
                __builder.AddAttribute(122, "class", "position-absolute collapse-close");
                __builder.OpenElement(124, "img");
                __builder.AddAttribute(125, "src", "assets/icons/panel-slide-close.svg");
                __builder.AddAttribute(126, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, (Action) Slide));
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.CloseElement();
                __builder.AddMarkupContent(128, "\r\n\r\n            ");
                // Right-hand area holding the reopen control and the widget grid.
                __builder.OpenElement(129, "div");
                __builder.AddAttribute(130, "class", "w-100 px-4 py-4 over-hidden");

                // Visibility is the inverse of the panel's, so the reopen icon appears only once
                // the panel is collapsed.
                __builder.OpenElement(132, "div");
                __builder.AddAttribute(133, "class",
                    "position-absolute collapse-open " + (open ? "d-none" : "d-block"));
                __builder.OpenElement(135, "img");
                __builder.AddAttribute(136, "src", "assets/icons/panel-slide-close.svg");
                __builder.AddAttribute(137, "Class", "full-rotate");
                __builder.AddAttribute(138, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, (Action) Slide));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(140, "\r\n\r\n                ");
                // The grid container stays rendered even when nothing is selected, so the grid can
                // be initialized before any widgets exist.
                __builder.OpenElement(141, "div");
                __builder.AddAttribute(142, "class", "muuri-grid");
                __builder.AddAttribute(143, "id", "hardwareLayout");
                // The data-id follows the selected item's type, so each hardware type gets its own
                // layout key; see DataId.
                __builder.AddAttribute(144, "data-id", DataId());
                // Captures the grid element into MuuriGrid; OnAfterRenderAsync skips grid
                // initialization until this has been set.
                __builder.AddElementReferenceCapture(146, (__value) =>
                {
                    {
                        MuuriGrid = __value;
                    }
                });
                // Widgets appear only after a selection; with selectedItem null the grid stays
                // empty.
                if (selectedItem != null)
                {
                    __builder.OpenComponent<CascadingValue<UserInfo>>(147);
                    __builder.AddAttribute(148, "Value", _userInfo);
                    __builder.AddAttribute(149, "ChildContent", (RenderFragment) (__builder2 =>
                    {
                        {
                            __builder2.AddContent(150, DynamicWidgets(selectedItem));
                        }
                    }));
                    __builder.CloseComponent();
                }

                __builder.CloseElement();

                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// Loads the user, subscribes to widget and status events with this page as the subscriber key,
    /// then initializes the widget provider. Dispose removes both subscriptions using the same key.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // If nothing is stored, _userInfo stays at the supplied default (null for a class), and
        // the render shows NoAccess.
        _userInfo = await _storage.Retrieve(false, default(UserInfo));

        //Call to get dynamic hardware widgets
        _widgetProvider.Hub.Subscribe((object) this, (WidgetEvent p) =>
        {
            //If widget is in hub and tree is selected and current selection is same as update then refresh the chart
            if (selectedItem != null && p.HardwareType == selectedItem.Type &&
                p.UniqueKey == selectedItem.UniqueKey)
            {
                // Events for other items are dropped above. UpdateWidgets returns whether anything
                // changed, and the grid layout is refreshed only in that case, avoiding a
                // re-layout on every polled event.
                if (UpdateWidgets(p.Widgets))
                {
                    MuuriRefreshLayout();
                }
            }
        });

        //Do stuff with statuses
        SystemHub.Hub.Subscribe((object) this, (Status[] p) =>
        {
            // Status arrays are ignored while nothing is selected. Otherwise UpdateStatus decides
            // whether the grid needs a refresh, in the same way as widget events.
            if (selectedItem != null) //If anything is selected
            {
                if (UpdateStatus(p))
                {
                    MuuriRefreshLayout();
                }
            }
        });

        // Awaited after both subscriptions are registered, so the handlers are in place before the
        // provider's Init runs.
        await _widgetProvider.Init();
    }

    /// <summary>
    /// Updates the selection and restarts polling, with one rule: a child of a door or elevator
    /// selects its parent. For example, picking an item with ParentType "0:Door" and ParentKey "D1"
    /// sets selectedItem to a new item with Type "0:Door" and UniqueKey "D1", then polls that door.
    /// </summary>
    private async Task TreeSelectionChanged(HardwareTreeItem args)
    {
        // Picking the item that is already selected does nothing, so polling is not restarted.
        if (selectedItem != args)
        {
            // Requires a non-null ParentKey and a ParentType of exactly "0:Door" or "0:Elevator";
            // any other parent type falls to the else branch and selects the child itself.
            if (args.ParentKey != null && args.ParentType is "0:Door" or "0:Elevator")
            {
                // The parent item is rebuilt on each pick, so the check above cannot catch it;
                // comparing UniqueKey instead stops a second child of the same parent from
                // restarting polling.
                if (selectedItem != null && selectedItem.UniqueKey == args.ParentKey) return;
                // The synthesized item carries only Type and UniqueKey, so its ParentKey is unset.
                selectedItem = new()
                {
                    Type = args.ParentType,
                    UniqueKey = args.ParentKey
                };
                // Polls by the parent's type and key only; unlike the else branch, no parent key
                // is passed.
                _widgetProvider.StartPolling(args.ParentType,
                    args.ParentKey);
            }
            else
            {
                // The tree's own object becomes the selection, so a later pick of the same object
                // stops at the first check.
                selectedItem = args;
                _widgetProvider.StartPolling(args.Type, args.UniqueKey,
                    args.ParentKey);
            }
        }
    }

    /// <summary>
    /// Initializes the grid after every render, not just the first, once the grid element has been
    /// captured.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // MuuriGrid stays null while the loading indicator or NoAccess is shown, because the grid
        // element has not rendered yet.
        if (MuuriGrid == null)
        {
            return;
        }

        // The tuple supplies two CSS selectors, one for grid items and one for their header
        // elements; widget markup must use these classes.
        await MuuriGrid.Value.MuuriInit(Runtime, _logger, (".grid-item", ".grid-item-header"));
    }

    /// <summary>
    /// Undoes OnInitializedAsync and TreeSelectionChanged: both hub subscriptions keyed by this
    /// page are removed and polling stops before the base class cleans up.
    /// </summary>
    public override void Dispose()
    {
        SystemHub.Hub.Unsubscribe<Status[]>(this);
        _widgetProvider.Hub.Unsubscribe<WidgetEvent>(this);
        _widgetProvider.StopPolling();
        base.Dispose();
    }

    /// <summary>
    /// Flips the panel state and forces a re-render. Both the close and the reopen icons route
    /// here, so one handler toggles in either direction.
    /// </summary>
    private void Slide()
    {
        open = !open;
        // open true gives 9, open false gives 12.
        cols = open ? 9 : 12;
        StateHasChanged();
    }

    /// <summary>
    /// Maps a filter to the type names passed to Tree.Filter. All yields an empty array. Any value
    /// without an arm, such as Areas or ASSA, throws ArgumentException.
    /// </summary>
    private string[] TreeFilter(TreeFilters filter)
    {
        return filter switch
        {
            TreeFilters.All => Array.Empty<string>(),
            TreeFilters.Doors => new[] {"Door"},
            TreeFilters.TimeSchedules => new[] {"TimeSchedule"},
            TreeFilters.MPGs => new[] {"MonitorPointGroup"},
            TreeFilters.InputPoints => new[] {"Input"},
            TreeFilters.OutputPoints => new[] {"Output"},
            TreeFilters.Readers => new[] {"Reader"},
            _ => throw new ArgumentException()
        };
    }

    /// <summary>
    /// Applies a filter chosen from the button group. Re-clicking the active filter returns early,
    /// so the Tree's Filter is not reassigned.
    /// </summary>
    private void SetFilter(TreeFilters filter)
    {
        if (currentFilter == filter) return;
        currentFilter = filter;
        // Writes straight to the captured Tree; the buttons and the tree render together, so
        // hardwareTree is set before any button can be clicked.
        hardwareTree.Filter = TreeFilter(currentFilter);
    }

    /// <summary>
    /// Uses the item's Type as the template key, together with the fixed name
    /// "HardwareTreeItemWidget", so the widgets shown depend on the hardware type.
    /// </summary>
    private RenderFragment DynamicWidgets(HardwareTreeItem treeItem) =>
        _templateRender.RenderWidgets(this, treeItem, treeItem.Type, "HardwareTreeItemWidget");

    /// <summary>
    /// With a selected item of Type "0:Door" this gives "layout-0:Door"; with no selection it gives
    /// "hardwareLayout", the same value as the grid's id.
    /// </summary>
    private string DataId() => $"{(selectedItem != null ? $"layout-{selectedItem.Type}" : "hardwareLayout")}";
}
