/*
 * Shows the timeframe widget of a time schedule for a hardware tree item. The dashboard pushes
 * widget batches through UpdateWidgets, which keeps a timeframe and re-renders; changing the
 * active tab also re-renders.
 */
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Dashboard.Widgets;

namespace Flex.Client.Components.Templates.TimeSchedules.Widget;

[Authorize]
[DataTemplate("0:TimeSchedule", 0,
  Component = typeof(EventsTimeframe), Category = "HardwareTreeItemWidget"
)]
public partial class EventsTimeframe : WidgetItem, ITemplate {
  [Parameter] public object DataContext { set; get; }

  public HardwareTreeItem Data => DataContext as HardwareTreeItem;

  // --- widget ---
  private int  activeTabIndex;
  private int ActiveTabIndex {
    get => activeTabIndex;
    // The re-render goes through InvokeAsync, so the tab can be set off the renderer's thread.
    set {
      activeTabIndex = value;
      InvokeAsync(StateHasChanged);
    }
  }

  private TimeScheduleTimeframe widget;


  public override bool UpdateWidgets(IDashboardWidget[] values) {
    var item = values.OfType<TimeScheduleTimeframe>().FirstOrDefault();

    // When the batch holds no TimeScheduleTimeframe, it returns false and keeps the previous
    // widget. Otherwise only the first one found is used.
    if (item == null) return false;

    widget = item;

    InvokeAsync(StateHasChanged);

    return true;
  }
}
