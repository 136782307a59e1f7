/*
 * Lets a user switch a time schedule's control mode from a hardware tree widget. The chosen mode
 * is posted to the server for the item held in DataContext, and the outcome is shown to the user
 * as a toast.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Services.Abstractions;

namespace Flex.Client.Components.Templates.TimeSchedules.Widget;

[Authorize]
[DataTemplate("0:TimeSchedule", 2,
  Component = typeof(Control), Category = "HardwareTreeItemWidget"
)]
public partial class Control : WidgetItem, ITemplate {
  [Parameter] public object DataContext { set; get; }
  [CascadingParameter] public UserInfo UserInfo { set; get; }
  [Inject] private IAlertMixins        Mixins     { set; get; }
  [Inject] private HttpClient          HttpClient { set; get; }
  [Inject] private ILogger<Control>    Logger     { set; get; }

  /// <summary>
  /// Null when DataContext is not a HardwareTreeItem, so ChangeTimeScheduleControlMode expects one
  /// to be bound before it runs.
  /// </summary>
  public HardwareTreeItem Data => DataContext as HardwareTreeItem;

  private async Task ChangeTimeScheduleControlMode(TimeScheduleControl mode) {
    // The enum name is camel-cased before sending, so a member named FooBar goes out as fooBar.
    // The item's key goes in the path and its parent key in the query.
    var r = await HttpClient.PostJSendAsync(
      $"/api/v2/hardware/mercury/timeschedule/{Data.UniqueKey}/mode?parentKey={Data.ParentKey}",
      mode.ToString().Camelize() ?? ""
    );

    if (r.IsSuccess()) {
      Mixins.DisplayToast("TimeSchedule mode changed successfully", null, SweetAlertIcon.Success);
    }
    else {
      // The server's message is appended to the warning so the user sees why the change failed.
      Mixins.DisplayToast(
        "Oops...", "Something went wrong\r\n " + r.Message, SweetAlertIcon.Warning
      );
    }
  }
}
