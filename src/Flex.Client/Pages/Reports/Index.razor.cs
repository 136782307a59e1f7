/*
 * Shows a list of reports from the server and the selected report in a DevExpress report viewer,
 * with a designer for editing, driving both through JS interop on two captured divs.
 * OnInitializedAsync loads the user and the report list, preselects the first report and sets
 * _viewerPending, and OnAfterRenderAsync then creates the viewer once its div has been captured.
 * Picking a list item sends the new key to the viewer. The edit button sets _isDesigning, disposes
 * the viewer and opens the designer. Script later calls ExitDesigner, which rebuilds the viewer
 * and clears the flag. The render tree is written by hand, and _isDesigning decides which columns,
 * items and divs are visible.
 */
using System.Linq.Expressions;
using BlazorComponentUtilities;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Logging;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Flex.Client.Pages.Reports;

[Layout(typeof(Components.Layout.MainLayout)), Route("/reports"), Authorize]
public class Index : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Shape of each element in the JSON array from the reports endpoint; Name is shown in the list
    /// and UniqueKey is its value, passed to script as a string.
    /// </summary>
    public class ReportInfo
    {
        public enum ReportType
        {
            File,
            Operator,
            Shared
        }

        public string Name { get; set; }

        public Guid UniqueKey { get; set; } = Guid.Empty;
        public bool IsOwner { get; set; }

        public ReportType Type { get; set; }
        
        public bool CanEdit { get; set; }
    }

    [Inject] private ILogger<Index>     _logger      { get; set; }
    [Inject] private HttpClient         _httpClient  { get; set; }
    [Inject] private IStorageCaching    _storage     { get; set; }
    [Inject] private IJSRuntime         JSRuntime    { get; set; }

    /// <summary>
    /// Created in OnInitializedAsync and handed to the designer script so it can invoke
    /// ExitDesigner; released in DisposeAsync.
    /// </summary>
    private DotNetObjectReference<Index> dotNetHelper;
    /// <summary>
    /// Both are set by element reference capture in RenderReportArea, and their Id stays null until
    /// that markup has rendered.
    /// </summary>
    private ElementReference             _designer, _viewer;
    /// <summary>
    /// Starts as an empty array, so the list renders with no rows until the fetch succeeds and
    /// stays empty if it fails.
    /// </summary>
    private IEnumerable<ReportInfo>      _reports = Array.Empty<ReportInfo>();
    private UserInfo                     _userInfo;
    /// <summary>
    /// Drives the Visible flags of the left column and its items, the second column's width and
    /// which of the viewer and designer divs carries d-none.
    /// </summary>
    private bool                         _isDesigning;
    /// <summary>
    /// Set when a report is preselected during initialisation and cleared at the first after-render
    /// that has a viewer div, so the viewer is created once.
    /// </summary>
    private bool                         _viewerPending;

    /// <summary>
    /// Two-way bound to the list box and used as the report key for both the viewer and the
    /// designer.
    /// </summary>
    private Guid _selectedReport;

    /// <summary>
    /// Renders the report page and associated components.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // A user without this right, or whose info has not yet loaded, sees only NoAccess. This
        // also covers the first render, before OnInitializedAsync finishes.
        if (_userInfo == null || !_userInfo[UserRights.PERSONNELTABA])
        {
            __builder.OpenComponent<NoAccess>(0);
            __builder.CloseComponent();
            return;
        }

        // Sequence numbers restart inside each render fragment, so the grid and NoAccess branches
        // can use 1 and 0 independently.
        __builder.OpenComponent<DxGridLayout>(1);
        __builder.AddAttribute(2, "CssClass", "w-100 h-100");
        // Three rows: an auto-height header row, a middle row with no Height that takes the
        // remaining space, and an auto-height row for the edit button.
        __builder.AddAttribute(3, "Rows", (RenderFragment)(rows =>
        {
            rows.OpenComponent<DxGridLayoutRow>(0);
            rows.AddAttribute(1, "Height", "auto");
            rows.CloseComponent();

            rows.OpenComponent<DxGridLayoutRow>(2);
            rows.CloseComponent();

            rows.OpenComponent<DxGridLayoutRow>(3);
            rows.AddAttribute(4, "Height", "auto");
            rows.CloseComponent();
        }));
        // The fixed 250px list column comes first, and the second column gets the rest of the
        // width, as computed by _viewerWidth.
        __builder.AddAttribute(4, "Columns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<DxGridLayoutColumn>(0);
            columns.AddAttribute(1, "Width", "250px");
            // In design mode the list column and its items are hidden, and the report area takes
            // the full width.
            columns.AddAttribute(2, "Visible", !_isDesigning);
            columns.CloseComponent();

            columns.OpenComponent<DxGridLayoutColumn>(3);
            // CssBuilder joins the active entries, so exactly one of the two widths is used,
            // depending on _isDesigning.
            columns.AddAttribute(4, "Width", _viewerWidth);
            columns.CloseComponent();
        }));
        __builder.AddAttribute(5, "Items", (RenderFragment)(items =>
        {
            // Header in the top-left cell.
            items.OpenComponent<DxGridLayoutItem>(0);
            items.AddAttribute(1, "Row", 0);
            items.AddAttribute(2, "Column", 0);
            items.AddAttribute(3, "CssClass", "dx-dashboard-typography");
            items.AddAttribute(4, "Visible", !_isDesigning);
            items.AddAttribute(5, "Template", (RenderFragment)RenderHeader);
            items.CloseComponent();

            // Report list in the middle row of the left column.
            items.OpenComponent<DxGridLayoutItem>(6);
            items.AddAttribute(7, "Row", 1);
            items.AddAttribute(8, "Column", 0);
            items.AddAttribute(9, "CssClass", "border-right");
            items.AddAttribute(10, "Visible", !_isDesigning);
            items.AddAttribute(11, "Template", (RenderFragment)RenderReportList);
            items.CloseComponent();

            // Edit button in the bottom row of the left column.
            items.OpenComponent<DxGridLayoutItem>(12);
            items.AddAttribute(13, "Row", 2);
            items.AddAttribute(14, "Column", 0);
            items.AddAttribute(15, "Visible", !_isDesigning);
            items.AddAttribute(16, "Template", (RenderFragment)RenderEditButton);
            items.CloseComponent();

            // The report area spans all three rows of the second column.
            items.OpenComponent<DxGridLayoutItem>(17);
            items.AddAttribute(18, "Column", 1);
            items.AddAttribute(19, "RowSpan", 3);
            items.AddAttribute(20, "Template", (RenderFragment)RenderReportArea);
            items.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        // The b-xl84shob2d attribute is the page's CSS isolation scope, so its scoped styles apply
        // to this static markup.
        builder.AddMarkupContent(0,
                "<div style=\"padding: 15px 20px; min-height: 28px;\" b-xl84shob2d><div style=\"font-size: 12px; font-weight: 700; text-transform: uppercase; padding: 0px 15px; line-height: 1.35715; vertical-align: middle; display: table-cell;\" b-xl84shob2d>\r\n                            Reports\r\n                        </div></div>");
    }

    private void RenderReportList(RenderTreeBuilder builder)
    {
        // Items are ReportInfo and the bound value is a Guid, taken from the UniqueKey property
        // and labelled by Name.
        builder.OpenComponent<DxListBox<ReportInfo, Guid>>(0);
        builder.AddAttribute(1, "Data", _reports);
        builder.AddAttribute(2, "ValueFieldName", "UniqueKey");
        builder.AddAttribute(3, "TextFieldName", "Name");
        builder.AddAttribute(4, "CssClass", "dx-dashboard-typography border-0");
        // Each selection change is passed to SelectedItemsChanged, which reloads the viewer with
        // the chosen report.
        builder.AddAttribute(5, "SelectedItemsChanged", new Action<IEnumerable<ReportInfo>>(values => SelectedItemsChanged(values)));
        // Value, ValueChanged and ValueExpression together form the expanded two-way binding,
        // which keeps _selectedReport current for the viewer and the designer.
        builder.AddAttribute(6, "Value", _selectedReport);
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => _selectedReport = value));
        builder.AddAttribute(8, "ValueExpression", (Expression<Func<Guid>>)(() => _selectedReport));
        // Each row shows only the report name.
        builder.AddAttribute(9, "ItemTemplate", (RenderFragment<ReportInfo>)(context => item =>
        {
            item.OpenElement(0, "div");
            item.AddAttribute(1, "style", "padding: 10px;");
            item.AddAttribute(2, "b-xl84shob2d");
            item.OpenElement(3, "span");
            item.AddAttribute(4, "style", "padding-left: 20px; font-size: 12px; cursor: pointer;");
            item.AddAttribute(5, "b-xl84shob2d");
            item.AddContent(6, context.Name);
            item.CloseElement();
            item.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void RenderEditButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxButton>(0);
        builder.AddAttribute(1, "CssClass", "w-100 rounded-0 dx-dashboard-typography");
        builder.AddAttribute(2, "style", "height: 110px");
        // Clicking switches the page into design mode for the selected report.
        builder.AddAttribute(3, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditReportClick));
        builder.AddAttribute(4, "ChildContent", (RenderFragment<RenderFragment>)(context => content =>
        {
            content.AddMarkupContent(0,
                    "<div class=\"d-inline-block align-items-center justify-content-center\" style=\"font-size: 12pt; text-transform: initial;\" b-xl84shob2d><svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\" viewBox=\"0 0 32 32\" style=\"enable-background:new 0 0 32 32; height: 32px; width: 32px;\" xml:space=\"preserve\" b-xl84shob2d><style type=\"text/css\" b-xl84shob2d>\r\n                                    .editDashboardIcon {\r\n                                        fill: #FFFFFF;\r\n                                    }\r\n                                </style>\r\n                                <g b-xl84shob2d><path class=\"editDashboardIcon\" d=\"M25.5,5.5C23.3,3.3,20.3,2,17,2C10.5,2,5.3,7.1,5,13.5C6,13.2,7,13,8,13c5,0,9,4,9,9c0,1.4-0.3,2.8-0.9,4c0.3,0,0.6,0,0.9,0c6.6,0,12-5.4,12-12H17L25.5,5.5z\" b-xl84shob2d></path>\r\n                                    <path class=\"editDashboardIcon\" d=\"M32,13c0-3.3-1.3-6.3-3.5-8.5L20,13H32z\" b-xl84shob2d></path>\r\n                                    <path class=\"editDashboardIcon\" d=\"M8,14c-4.4,0-8,3.6-8,8s3.6,8,8,8s8-3.6,8-8S12.4,14,8,14z M13.7,24H9.3l1.7-5l-4.2,5H2.3C2.1,23.4,2,22.7,2,22c0-3.3,2.7-6,6-6s6,2.7,6,6C14,22.7,13.9,23.4,13.7,24z\" b-xl84shob2d></path></g></svg>\r\n                            <br b-xl84shob2d>\r\n                            <span b-xl84shob2d>Edit in Designer</span></div>");
        }));
        builder.CloseComponent();
    }

    private void RenderReportArea(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "h-100");
        builder.AddAttribute(2, "b-xl84shob2d");
        // Makes the designer viewport inherit the height of the full-height container instead of
        // using its own height.
        builder.AddMarkupContent(3,
                "<style type=\"text/css\" b-xl84shob2d>\r\n                            .dx-designer-viewport {\r\n                                height: inherit !important\r\n                            }\r\n                        </style>\r\n                        ");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", _viewerClass);
        // The viewer and designer divs both stay in the DOM, and only the d-none class toggles
        // between them. This keeps both element references valid for the JS calls.
        builder.AddAttribute(6, "data-bind", "dxReportViewer: $data");
        builder.AddAttribute(7, "b-xl84shob2d");
        // Re-captured on every render, and OnAfterRenderAsync tests its Id to know the div exists.
        builder.AddElementReferenceCapture(8, value => _viewer = value);
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", _designerClass);
        builder.AddAttribute(11, "data-bind", "dxReportDesigner: $data");
        builder.AddAttribute(12, "b-xl84shob2d");
        builder.AddElementReferenceCapture(13, value => _designer = value);
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Always full size, plus d-none when not designing, for example "h-100 w-100 d-none" while the
    /// viewer is shown.
    /// </summary>
    private string? _designerClass
    {
        get
        {
            CssBuilder builder = CssBuilder.Default("h-100 w-100");

            builder = builder.AddClass("d-none", !_isDesigning);

            return builder.Build();
        }
    }

    /// <summary>
    /// The inverse of _designerClass: hidden with d-none only while designing.
    /// </summary>
    private string? _viewerClass
    {
        get
        {
            CssBuilder builder = CssBuilder.Default("h-100 w-100");

            builder = builder.AddClass("d-none", _isDesigning);

            return builder.Build();
        }
    }

    /// <summary>
    /// CssBuilder is used here only to join strings into a width value, and only one of the two
    /// conditions is true, so the result is "calc(100% - 250px)" while viewing and "100%" while
    /// designing. The 250px matches the first column's width.
    /// </summary>
    private string _viewerWidth
    {
        get
        {
            CssBuilder builder = CssBuilder.Empty();

            builder = builder.AddClass("calc(100% - 250px)", !_isDesigning);
            builder = builder.AddClass("100%", _isDesigning);

            return builder.Build();
        }
    }

    /// <summary>
    /// Sends the chosen report's UniqueKey, as a string, to the viewer script.
    /// </summary>
    private async Task SelectedItemsChanged(IEnumerable<ReportInfo> values)
    {
        // The list uses single selection, so the first selected item is the new report.
        await _viewer.DxReportsChange(JSRuntime, _logger, values.First()
                                                                   .UniqueKey.ToString());
    }


    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Created before the awaits, so it already exists when the edit button can first be
        // clicked.
        dotNetHelper = DotNetObjectReference.Create( this );

        _userInfo = await _storage.Retrieve<UserInfo>( false );

        // The response is a JSend envelope, and when it is not a success the report list stays
        // empty.
        var response = await _httpClient.GetJsendAsync("/api/v2/reports" );

        if( response.IsSuccess() ) {
            // Falls back to an empty array when the body cannot be read as a ReportInfo array.
            _reports = response.Deserialize<ReportInfo[]>( Array.Empty<ReportInfo>() );

            // With no reports, nothing is selected and no viewer is created.
            if( _reports.Any() ) {
                // The first report is preselected, which also sets the list box's initial value.
                _selectedReport = _reports.First().UniqueKey;

                // This runs before the first render completes, while the page may still show
                // NoAccess. The viewer is therefore created after a render that sets _viewer.
                _viewerPending = true;
            }
        }
    }


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs on every render but does work only once: after initialisation asked for a viewer
        // and its div has been captured.
        if( _viewerPending && _viewer.Id != null ) {
            _viewerPending = false;
            await _viewer.DxReportsInitViewer( JSRuntime, _logger, _selectedReport.ToString() );
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Tears down the designer through script, then releases the .NET reference so that script
        // calls to ExitDesigner stop working.
        await _designer.DxReportsDispose(JSRuntime, _logger);
        dotNetHelper?.Dispose();
    }

    /// <summary>
    /// async void event handler: _isDesigning is set first, and the component re-renders once the
    /// awaits finish.
    /// </summary>
    private async void OnEditReportClick()
    {
        // Set before the first await, so the next render hides the list column and the viewer div
        // and shows the designer div.
        _isDesigning = true;

        // The viewer is disposed before the designer is created in the second div.
        await _viewer.DxReportsDispose(JSRuntime, _logger);
        // The designer is given dotNetHelper so that its script can call ExitDesigner when editing
        // ends.
        await _designer.DxReportsInitDesigner<Index>(JSRuntime, _logger, dotNetHelper, _selectedReport.ToString());
    }
    
    /// <summary>
    /// Called from script. The viewer is rebuilt before design mode is left, and StateHasChanged is
    /// needed because the call does not come from a Blazor event.
    /// </summary>
    [JSInvokable]
    public async Task ExitDesigner()
    {
        // Reopens the viewer on the same report that was being edited.
        await _viewer.DxReportsInitViewer( JSRuntime, _logger, _selectedReport.ToString() );

        _isDesigning = false;
        
        StateHasChanged();
    }
    
}
