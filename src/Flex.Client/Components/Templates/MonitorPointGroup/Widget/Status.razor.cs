/*
 * Shows a status widget for a monitor point group or secured area: a lock or unlock icon for the
 * group itself, plus a paged grid of its child hardware items with a per-item status icon. On
 * initialization it uses the children already present on Data. If there are none, it fetches them
 * from the hardware tree API, then seeds per-child statuses from SystemHub.Statuses. Afterward,
 * UpdateStatus routes each incoming status either to the group (HardwareStatus) or to a child
 * entry in _status. Rendering reads HardwareStatus for the group icon and _status for the grid
 * cells, and the grid is refreshed after child updates.
 */
using System;
using System.Net.Http;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Server;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Responses;
using Flurl;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.Client.Components.Templates.MonitorPointGroup.Widget;

[Authorize]
[DataTemplate("0:MonitorPointGroup", 1, Component = typeof(Status), Category = "HardwareTreeItemWidget")]
[DataTemplate("0:SecuredArea", 1, Component = typeof(Status), Category = "HardwareTreeItemWidget")]
public class Status : WidgetItem, ITemplate, IHardwareStatus
{
    [CascadingParameter] public SystemHub SystemHub { get; set; }

    [Parameter] public object DataContext { get; set; }

    /// <summary>
    /// The group's own status; replaced by UpdateStatus whenever an incoming status carries the
    /// same unique key as Data.
    /// </summary>
    [Parameter] public DataObjects.Hardware.Status HardwareStatus { get; set; }

    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    [Inject] private HttpClient HttpClient { get; set; }

    [Inject] private IJSRuntime Runtime { get; set; }

    [Inject] private ILogger<Status> Logger { get; set; }

    /// <summary>
    /// Per-child statuses keyed by string. RenderItemStatus looks them up by
    /// UniqueKey.Value.ToString(), OnInitializedAsync writes them under item.Index, and
    /// UpdateStatus writes them under the incoming status's UniqueKey.
    /// </summary>
    private Dictionary<string, DataObjects.Hardware.Status> _status = new();
    /// <summary>
    /// Captured during rendering so UpdateStatus can call Refresh; stays null until the grid has
    /// been rendered.
    /// </summary>
    private DxDataGrid<HardwareTreeItem> _grid;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MuuriGridItem>(0);
        builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
        builder.AddAttribute(2, "Id", "MonitorPointGroupStatusWidget");
        builder.AddAttribute(3, "Title", "Status");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(5, "div");
            content.AddAttribute(6, "class", "row");

            content.OpenElement(7, "div");
            content.AddAttribute(8, "class", "col-2");
            // No group icon is drawn until a status is known. A missing maskCount defaults to 0
            // and shows the green lock, while a maskCount of 3, for example, shows the red unlock.
            if (HardwareStatus != null)
            {
                var maskCount = HardwareStatus["maskCount"].WithDefault(0);
                if (maskCount > 0)
                {
                    content.AddMarkupContent(9, "<span><i class=\"fad fa-unlock fa-w-20 fa-3x text-danger\"></i></span>");
                }
                else
                {
                    content.AddMarkupContent(10, "<span><i class=\"fad fa-lock fa-w-20 fa-3x text-success\"></i></span>");
                }
            }
            content.CloseElement();

            content.OpenElement(13, "div");
            content.AddAttribute(14, "class", "col");
            // The grid is rendered only when the group has children; otherwise this column stays
            // empty.
            if (Data.Items != null && Data.Items.Any())
            {
                content.OpenComponent<DxDataGrid<HardwareTreeItem>>(15);
                content.AddAttribute(16, "Data", Data.Items);
                content.AddAttribute(17, "PageSize", 10);
                // Any grid layout change, such as paging, asks the parent to recompute the Muuri
                // layout, since the item's height can change.
                content.AddAttribute(18, "LayoutChanged", new Action<IDataGridLayout>(_ => Parent.MuuriRefreshLayout()));
                content.AddAttribute(19, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<DxDataGridColumn>(20);
                    columns.AddAttribute(21, "Caption", "Status");
                    // This column has no Field; each cell receives its row object as context and
                    // is drawn by RenderItemStatus.
                    columns.AddAttribute(22, "DisplayTemplate", (RenderFragment<object>)(context => cell => RenderItemStatus(cell, context)));
                    columns.CloseComponent();

                    columns.OpenComponent<DxDataGridColumn>(35);
                    columns.AddAttribute(36, "Field", "DisplayText");
                    columns.AddAttribute(37, "Caption", "Address");
                    columns.CloseComponent();

                    // Address and Description are included as hidden columns.
                    columns.OpenComponent<DxDataGridColumn>(39);
                    columns.AddAttribute(40, "Field", "Address");
                    columns.AddAttribute(41, "Visible", false);
                    columns.CloseComponent();

                    columns.OpenComponent<DxDataGridColumn>(43);
                    columns.AddAttribute(44, "Field", "Description");
                    columns.AddAttribute(45, "Visible", false);
                    columns.CloseComponent();
                }));
                content.AddComponentReferenceCapture(46, reference => _grid = (DxDataGrid<HardwareTreeItem>)reference);
                content.CloseComponent();
            }
            content.CloseElement();

            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders nothing when the row is not a HardwareTreeItem, has no UniqueKey, has no entry in
    /// _status, or has a Type other than the three handled here. The sequence numbers belong to
    /// this cell fragment's own builder, so they only need to be unique within this method.
    /// </summary>
    private void RenderItemStatus(RenderTreeBuilder builder, object context)
    {
        if (context is not HardwareTreeItem item || !item.UniqueKey.HasValue)
        {
            return;
        }

        if (!_status.TryGetValue(item.UniqueKey.Value.ToString(), out var status))
        {
            return;
        }

        switch (item.Type)
        {
            // Input: active true shows a red lit bulb; active false or missing shows a green bulb;
            // a null stored status shows a slashed bulb.
            case "0:Input":
                if (status != null && status["active"].WithDefault(false))
                {
                    builder.AddMarkupContent(23, "<span><i class=\"fad fa-lightbulb-on text-danger\"></i></span>");
                }
                else if (status != null)
                {
                    builder.AddMarkupContent(24, "<span><i class=\"fad fa-lightbulb text-success\"></i></span>");
                }
                else
                {
                    builder.AddMarkupContent(25, "<span><i class=\"fad fa-lightbulb-slash\"></i></span>");
                }
                break;

            // Output reverses the colours: active false or missing shows a red unlock, and active
            // true shows a green lock.
            case "0:Output":
                if (status != null && !status["active"].WithDefault(false))
                {
                    builder.AddMarkupContent(26, "<span><i class=\"fad fa-unlock text-danger\"></i></span>");
                }
                else if (status != null)
                {
                    builder.AddMarkupContent(27, "<span><i class=\"fad fa-lock text-success\"></i></span>");
                }
                else
                {
                    builder.AddMarkupContent(28, "<span><i class=\"fad fa-lock fa-3x\"></i></span>");
                }
                break;

            case "0:Door":
                // Only an explicit active value of true shows the door as open; false, a missing
                // value or a null status all show it closed.
                if (status != null && status["active"].WithDefault<bool?>(null) == true)
                {
                    builder.AddMarkupContent(29, "<span><i class=\"fad fa-door-open\"></i></span>");
                }
                else
                {
                    builder.AddMarkupContent(30, "<span><i class=\"fad fa-door-closed\"></i></span>");
                }

                builder.OpenElement(31, "span");
                builder.AddAttribute(32, "class", "badge badge-pill badge-primary ml-1");
                // The badge shows mode, defaulting to 0, and is empty when the stored status is
                // null.
                builder.AddContent(33, status == null ? (int?)null : status["mode"].WithDefault(0));
                builder.CloseElement();
                break;
        }
    }

    /// <summary>
    /// Runs once before the first render finishes, so the first render can happen before the
    /// children or statuses are loaded.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Use loaded component into HardwareTree Component to retrieve children, else get new hardware
        if (Data.Items == null || !Data.Items.Any())
        {
            // Requests the group's children by its type and unique key. If the response is not a
            // success, Data.Items stays as it was and no grid is rendered.
            var url = new Url("/api/v2/hardware/tree")
                .SetQueryParam("type", Data.Type)
                .SetQueryParam("uniqueKey", Data.UniqueKey);

            var hardware = await HttpClient.GetJsendAsync(url);

            if (hardware.IsSuccess())
            {
                Data.Items = hardware.Deserialize<HardwareTreeItem[]>();
            }
        }

        if (Data.Items != null && Data.Items.Any())
        {
            // Seeds each child's status from the statuses the hub already holds, using the child's
            // Index as the key.
            foreach (var item in Data.Items)
            {
                if (SystemHub.Statuses.TryGetValue(item.Index, out var status))
                {
                    _status[item.Index] = status;
                }
            }
        }
    }

    /// <summary>
    /// Keys are compared as strings. A status matching the group updates HardwareStatus and
    /// re-renders; a status matching a child replaces that child's entry. Statuses matching neither
    /// are ignored, and the method returns true if at least one status matched.
    /// </summary>
    public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
    {
      var found = false;
      var refresh = false;
      foreach (var item in status)
      {
          if (Data.UniqueKey.ToString() == item.UniqueKey)
          {
              HardwareStatus = item;
              InvokeAsync(StateHasChanged);

              found = true;
          }
          else if (Data.Items != null && Data.Items.Any(p => p.UniqueKey.ToString() == item.UniqueKey))
          {
              _status[item.UniqueKey] = item;
              refresh = true;
              found = true;
          }
      }
      // The grid is refreshed once after the loop rather than once per child status.
      if (refresh) { _grid.Refresh(); }

      return found;
    }
}
