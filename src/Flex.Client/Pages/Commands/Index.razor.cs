/*
 * Authorized page at /commands that loads the direct command list and the dashboard widget
 * settings, then shows the commands either as category cards or as a grid. OnInitializedAsync
 * fetches the widget settings first, then the commands, from which it builds the category list.
 * Changes to the search text or the category combo go through OnSearch and then ExecuteSearch,
 * which rebuilds _filteredCommands in the background and asks for a re-render. Each card's Add and
 * Remove callbacks change _widget.Commands and post the whole settings object back to the server.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using CurrieTechnologies.Razor.SweetAlert2;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Layout;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.Dashboard.Settings;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using BlazorStrap;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Flex.Client.DataObjects.Dashboard.Widgets;
using JsonSerializer = System.Text.Json.JsonSerializer;
using System.Collections.Generic;

namespace Flex.Client.Pages.Commands;

[Authorize]
[Layout(typeof(MainLayout))]
[Route("/commands")]
public class Index : LoadableComponent
{
    private string Criteria { get; set; }
    /// <summary>
    /// Last-execution history keyed by nullable Guid, handed unchanged to every card; it is
    /// replaced by the server's map once the commands load.
    /// </summary>
    private Dictionary<Guid?, History> History { get; set; } = new ();
    /// <summary>
    /// True shows the commands grouped into category cards; false shows the grid. The two toolbar
    /// buttons set it.
    /// </summary>
    private bool _cardView = true;
    private DataObjects.Hardware.DirectCommand[] _directCommands = Array.Empty<DataObjects.Hardware.DirectCommand>();
    /// <summary>
    /// Holds a deferred LINQ query over _directCommands, not a copied list, so it is enumerated
    /// again on every render.
    /// </summary>
    private IEnumerable<DataObjects.Hardware.DirectCommand> _filteredCommands = Array.Empty<DataObjects.Hardware.DirectCommand>();
    /// <summary>
    /// Filled once during initialization: Id 0 is "All", Id 1 is "Undefined", and named categories
    /// follow from Id 2 upward in sorted order.
    /// </summary>
    private readonly List<DirectCommandCategory> _categories = new();
    /// <summary>
    /// A new source is made for each search so that the previous run can be cancelled.
    /// </summary>
    private CancellationTokenSource _cts = new();
    public class DirectCommandCategory
    {
        public int Id { get; init; }

        public string Category { get; init; }
    }

    private DirectCommandCategory SelectedCategory { get; set; }
        
    /// <summary>
    /// These values double as the Ids of the first two entries in _categories, which is why named
    /// categories are numbered from 2.
    /// </summary>
    public enum DefaultCategory
    {
        All,
        Undefined
    }

    /// <summary>
    /// Dashboard widget settings; its Commands collection holds the UniqueKey of each pinned
    /// command, and the whole object is posted on every add or remove.
    /// </summary>
    private DataObjects.Dashboard.Settings.DirectCommands _widget = new();
    /// <summary>
    /// Set when the settings request succeeds, even if deserialization gives null and _widget stays
    /// the empty default; Add and Remove refuse to post while it is false.
    /// </summary>
    private bool _widgetLoaded;

    #region Rendering

    /// <summary>
    /// The Loading component is always emitted; the rest of the page renders only once a load state
    /// exists and loading has finished.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Loading>(0);
        builder.AddAttribute(1, "LoadStateProvider", LoadStateProvider);
        builder.CloseComponent();

        var loadState = LoadStateProvider;
        if (loadState == null || loadState.IsLoading) { return; }

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "container-fluid py-4 px-4");

        builder.OpenComponent<PageHeader>(4);
        builder.AddAttribute(5, "Title", "Commands");
        builder.CloseComponent();

        builder.OpenComponent<FilterCard>(7);
        builder.AddAttribute(8, "SearchMessage", "Find a command:");
        builder.AddAttribute(9, "Placeholder", "Enter a command to look it up");
        builder.AddAttribute(10, "OnSearch", EventCallback.Factory.Create<string>(this, OnSearch));
        builder.AddAttribute(11, "SearchCriteria", Criteria);
        builder.AddAttribute(12, "SearchCriteriaChanged", EventCallback.Factory.Create<string>(this, value => Criteria = value));
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(filterBuilder =>
        {
            filterBuilder.OpenComponent<FilterCardItem>(14);
            filterBuilder.AddAttribute(15, "Description", "Direct Command Category");
            filterBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<DxComboBox<DirectCommandCategory, DirectCommandCategory>>(17);
                itemBuilder.AddAttribute(18, "Data", _categories);
                itemBuilder.AddAttribute(19, "TextFieldName", "Category");
                // Picking a category re-runs the filter with the current search text, so the
                // category and text filters always combine.
                itemBuilder.AddAttribute(20, "SelectedItemChanged", new Action<DirectCommandCategory>(_ => OnSearch(Criteria)));
                itemBuilder.AddAttribute(21, "Value", SelectedCategory);
                itemBuilder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<DirectCommandCategory>(this, value => SelectedCategory = value));
                itemBuilder.AddAttribute(23, "ValueExpression", (Expression<Func<DirectCommandCategory>>)(() => SelectedCategory));
                itemBuilder.CloseComponent();
            }));
            filterBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "d-flex flex-row media-body justify-content-end align-items-center border-bottom mb-3 pb-1");

        builder.OpenComponent<BSButton>(27);
        builder.AddAttribute(28, "Color", Color.Dark);
        // The active class marks the view currently shown, so the list button is active when
        // _cardView is false.
        builder.AddAttribute(29, "Class", _cardView ? "mr-2 tool" : "mr-2 tool active");
        builder.AddAttribute(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => _cardView = false));
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddMarkupContent(32, "<i class=\"fad fa-list\"></i>")));
        builder.CloseComponent();

        builder.OpenComponent<BSButton>(34);
        builder.AddAttribute(35, "Color", Color.Dark);
        builder.AddAttribute(36, "Class", _cardView ? "mr-2 tool active" : "mr-2 tool");
        builder.AddAttribute(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => _cardView = true));
        builder.AddAttribute(38, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddMarkupContent(39, "<i class=\"fad fa-th\"></i>")));
        builder.CloseComponent();

        builder.CloseElement();

        if (_cardView)
        {
            // Commands with a null Category form their own group, which the default string
            // ordering puts first, with the header "Undefined Category".
            foreach (var group in _filteredCommands.GroupBy(p => p.Category).OrderBy(p => p.Key))
            {
                builder.OpenComponent<BSCard>(40);
                builder.AddAttribute(41, "Color", Color.Dark);
                builder.AddAttribute(42, "Class", "m-2");
                builder.AddAttribute(43, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenComponent<BSCard>(44);
                    cardBuilder.AddAttribute(45, "CardType", CardType.Header);
                    cardBuilder.AddAttribute(46, "ChildContent", (RenderFragment)(headerBuilder => headerBuilder.AddContent(47, group.Key ?? "Undefined Category")));
                    cardBuilder.CloseComponent();

                    cardBuilder.OpenComponent<BSCard>(49);
                    cardBuilder.AddAttribute(50, "CardType", CardType.Body);
                    cardBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(bodyBuilder =>
                    {
                        bodyBuilder.OpenElement(52, "div");
                        bodyBuilder.AddAttribute(53, "class", "card-columns");
                        foreach (var command in group)
                        {
                            bodyBuilder.OpenComponent<DirectCommandCard>(54);
                            bodyBuilder.AddAttribute(55, "Data", command);
                            bodyBuilder.AddAttribute(56, "History", History);
                            bodyBuilder.AddAttribute(57, "Settings", _widget);
                            // The async lambda is wrapped in an Action, so the card fires the post
                            // without awaiting it.
                            bodyBuilder.AddAttribute(58, "Add", new Action<DataObjects.Hardware.DirectCommand>(async p => await AddToDashboard(p)));
                            bodyBuilder.AddAttribute(59, "Remove", new Action<DataObjects.Hardware.DirectCommand>(async p => await RemoveFromDashboard(p)));
                            bodyBuilder.CloseComponent();
                        }
                        bodyBuilder.CloseElement();
                    }));
                    cardBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
        else
        {
            // Grid view, sorted by Name first and Category second.
            builder.OpenComponent<DxDataGrid<DataObjects.Hardware.DirectCommand>>(60);
            builder.AddAttribute(61, "Data", _filteredCommands);
            builder.AddAttribute(62, "Columns", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<DxDataGridColumn>(63);
                gridBuilder.AddAttribute(64, "Field", "Name");
                gridBuilder.AddAttribute(65, "Caption", "Name");
                gridBuilder.AddAttribute(66, "SortOrder", DataGridColumnSortOrder.Ascending);
                gridBuilder.AddAttribute(67, "SortIndex", 0);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<DxDataGridColumn>(69);
                gridBuilder.AddAttribute(70, "Field", "Category");
                gridBuilder.AddAttribute(71, "Caption", "Category");
                gridBuilder.AddAttribute(72, "SortOrder", DataGridColumnSortOrder.Ascending);
                gridBuilder.AddAttribute(73, "SortIndex", 1);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<DxDataGridColumn>(75);
                gridBuilder.AddAttribute(76, "AllowSort", (bool?)false);
                gridBuilder.AddAttribute(77, "AllowGroup", false);
                gridBuilder.AddAttribute(78, "AllowFilter", (bool?)false);
                // Each row reuses DirectCommandCard in buttons-only mode; the row's object is cast
                // back to DirectCommand.
                gridBuilder.AddAttribute(79, "DisplayTemplate", (RenderFragment<object>)(context => templateBuilder =>
                {
                    templateBuilder.OpenComponent<DirectCommandCard>(80);
                    templateBuilder.AddAttribute(81, "Data", context as DataObjects.Hardware.DirectCommand);
                    templateBuilder.AddAttribute(82, "ButtonsOnly", true);
                    templateBuilder.AddAttribute(83, "History", History);
                    templateBuilder.AddAttribute(84, "Settings", _widget);
                    templateBuilder.AddAttribute(85, "Add", new Action<DataObjects.Hardware.DirectCommand>(async p => await AddToDashboard(p)));
                    templateBuilder.AddAttribute(86, "Remove", new Action<DataObjects.Hardware.DirectCommand>(async p => await RemoveFromDashboard(p)));
                    templateBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    #endregion
        
    #region Lifecycle Methods

    /// <summary>
    /// Settings load before the commands. A failed settings request is silent and only blocks
    /// dashboard edits, while a failed commands request shows a toast and leaves the list empty.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        LoadState.LoadingStarted();

        var response = await _httpClient.GetJsendAsync("/ui/dashboard/widget/directCommands?settingsOnly=true");
        if (response.IsSuccess())
        {
            _widgetLoaded = true;
            // Fully qualified, because the unqualified name DirectCommands resolves to the nested
            // private response class below.
            var data = response.Deserialize<DataObjects.Dashboard.Widgets.DirectCommands>();
            if (data != null) { _widget = data.Settings; }
        }

        response = await _httpClient.GetJsendAsync("/ui/directcommands");
        if (response.IsSuccess())
        {
            // This is the nested response class, which wins name lookup over the imported settings
            // type of the same name.
            var data = response.Deserialize<DirectCommands>();
            _directCommands = data.Commands;
            _filteredCommands = _directCommands;
                
            // Added before any named category, so they get Ids 0 and 1 and appear at the top of
            // the combo.
            _categories.Add(new DirectCommandCategory{Id = (int)DefaultCategory.All, Category = "All Categories" });
            _categories.Add(new DirectCommandCategory{Id = (int)DefaultCategory.Undefined, Category = "Undefined Category" });

            var id = 2;
            // Example: categories "Power", null, "Audio", "Power" give Audio Id 2 and Power Id 3.
            // Null and empty keys are left out because "Undefined" already covers them.
            foreach (var category in _directCommands.GroupBy(p => p.Category).Where(p => !string.IsNullOrEmpty(p.Key)).OrderBy(p => p.Key))
            {
                var name = category.Key;
                _categories.Add(new DirectCommandCategory{Id = id++, Category = name });
            }
            
            // The page starts unfiltered, with "All" selected.
            SelectedCategory = _categories.First(p => p.Id == (int)DefaultCategory.All);
            History = data.History;
        }
        else { _mixins.DisplayToast("Oops...", "Something went wrong!\r\n " + response.Message, SweetAlertIcon.Warning);}

        LoadState.LoadingFinished();
    }

    #endregion

    #region UI Events

    /// <summary>
    /// Cancelling the old source stops an earlier search that has not started yet. If it is already
    /// running, it skips its StateHasChanged call.
    /// </summary>
    private Task OnSearch(string search)
    {
        _cts.Cancel(); 
        _cts = new CancellationTokenSource();
        Criteria = search;
        return ExecuteSearch(Criteria, _cts.Token);
    }

    #endregion

    #region Task

    /// <summary>
    /// The filtering runs through Task.Run. It only assigns a deferred query, so the actual name
    /// matching happens when the render enumerates _filteredCommands. StateHasChanged goes through
    /// InvokeAsync so that it runs on the renderer's context.
    /// </summary>
    private Task ExecuteSearch(string search, CancellationToken cancellationToken)
    {
        return Task.Run(() =>
        {
            // A cleared combo leaves SelectedCategory null; it falls back to "All" rather than
            // throwing.
            SelectedCategory ??= _categories.First(p => p.Id == (int)DefaultCategory.All);
            switch (SelectedCategory.Id)
            {
                // Example: the search "vol" matches "Volume Up" and "VOLUME" because the
                // comparison ignores case; an empty search keeps every command.
                case (int)DefaultCategory.All:
                    _filteredCommands = string.IsNullOrEmpty(search) ?
                        _directCommands : _directCommands.Where(p => p.Name.Contains(search, StringComparison.OrdinalIgnoreCase));
                    break;
                // "Undefined" matches commands whose Category is null or empty, the same ones left
                // out of the named list.
                case (int)DefaultCategory.Undefined:
                    _filteredCommands = string.IsNullOrEmpty(search) ?
                        _directCommands.Where(p => string.IsNullOrEmpty(p.Category)) :
                        _directCommands.Where(p => string.IsNullOrEmpty(p.Category) && p.Name.Contains(search, StringComparison.OrdinalIgnoreCase));
                    break;
                default:
                    // The name is copied into a local because the deferred query runs later, at
                    // render time. Reading SelectedCategory then could pick up a newer selection.
                    var selectedName = SelectedCategory.Category;
                    // Matching is plain string equality, which is exact and case-sensitive; the
                    // names came from grouping these same commands, so they match exactly.
                    _filteredCommands = string.IsNullOrEmpty(search) ? 
                        _directCommands.Where(p => p.Category == selectedName) :
                        _directCommands.Where(p => p.Category == selectedName && p.Name.Contains(search, StringComparison.OrdinalIgnoreCase));
                    break;
            }
            if(!cancellationToken.IsCancellationRequested) { InvokeAsync(StateHasChanged); }
        }, cancellationToken);
    }
        
    #endregion

    #region Dashboard Management

    /// <summary>
    /// The guard stops the empty default settings object from being posted when the real settings
    /// never loaded.
    /// </summary>
    private async Task AddToDashboard(DataObjects.Hardware.DirectCommand command)
    {
        if (!_widgetLoaded) { _mixins.DisplayToast("Oops...", "Dashboard settings could not be loaded.", SweetAlertIcon.Warning); return; }
        // The local list is changed before posting, and the post's response is not checked, so the
        // local state stays changed even if the server rejects it.
        _widget.Commands.Add(command.UniqueKey);
        await _httpClient.PostJSendAsync("UI/Dashboard/DirectCommands", _widget);
    }

    private async Task RemoveFromDashboard(DataObjects.Hardware.DirectCommand command)
    {
        if (!_widgetLoaded) { _mixins.DisplayToast("Oops...", "Dashboard settings could not be loaded.", SweetAlertIcon.Warning); return; }
        // Same flow as AddToDashboard: the key is removed locally and the full settings object is
        // posted.
        _widget.Commands.Remove(command.UniqueKey);
        await _httpClient.PostJSendAsync("UI/Dashboard/DirectCommands", _widget);
    }

    #endregion

    #region Injections

    [Inject] private IStorageCaching _storage { get; set; }
    [Inject] private IAlertMixins _mixins { get; set; }
    [Inject] private HttpClient _httpClient { get; set; }

    #endregion

    /// <summary>
    /// Private shape of the /ui/directcommands response, mapping the JSON properties
    /// "lastExecutions" and "directCommands".
    /// </summary>
    private class DirectCommands
    {
        /// <summary>
        /// Both properties default to empty values rather than null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("lastExecutions")]
        public Dictionary<Guid?, History> History { get; set; } = new();
        [Newtonsoft.Json.JsonProperty("directCommands")]
        public DataObjects.Hardware.DirectCommand[] Commands { get; set; } = Array.Empty<DataObjects.Hardware.DirectCommand>();
    }
}
