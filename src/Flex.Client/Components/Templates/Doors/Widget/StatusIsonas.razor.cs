/*
 * Shows a door's status tile: an open or closed door icon taken from the status's active flag,
 * plus read-only boxes for driver online, door online, mode, held open, forced open and
 * decommissioned. Door fields come from HardwareStatus, the status entry whose Index matches the
 * tree item in DataContext. DriverOnline is tracked separately from a status whose Type is
 * "9:Driver". On initialization the widget takes that driver entry from the cascaded SystemHub, or
 * posts a request to the isonas status endpoint when there is none. Status arrays later passed to
 * UpdateStatus refresh both the driver flag and the door entry.
 */
using DevExpress.Blazor;
using System;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Server;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Flex.Client.Components.Templates.Doors.Widget;

[Authorize, DataTemplate("9:Door", 1, Component = typeof(StatusIsonas), Category = "HardwareTreeItemWidget")]
public class StatusIsonas : WidgetItem, ITemplate, IHardwareStatus
{
   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
      __builder.OpenComponent<MuuriGridItem>(0);
      __builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
      __builder.AddAttribute(2, "Id", "DoorStatusWidget");
      __builder.AddAttribute(3, "Title", "Status");
      __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate (RenderTreeBuilder __builder2)
      {
         __builder2.OpenElement(5, "div");
         __builder2.AddAttribute(6, "class", "row");
         __builder2.OpenElement(7, "div");
         __builder2.AddAttribute(8, "class", "col-2");
         // The open icon needs an explicit true for active. A null status, a missing flag or false
         // all show the closed door.
         if (HardwareStatus?["active"].WithDefault<bool?>() == true)
         {
            __builder2.AddMarkupContent(9, "<span><i class=\"fad fa-door-open fa-w-20 fa-3x\"></i></span>");
         }
         else
         {
            __builder2.AddMarkupContent(10, "<span><i class=\"fad fa-door-closed fa-w-20 fa-3x\"></i></span>");
         }
         __builder2.CloseElement();
         __builder2.AddMarkupContent(11, "\r\n\r\n        ");
         __builder2.OpenElement(12, "div");
         __builder2.AddAttribute(13, "class", "col");
         __builder2.OpenComponent<DxFormLayout>(14);
         __builder2.AddAttribute(15, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate (RenderTreeBuilder __builder3)
         {
            __builder3.OpenComponent<DxFormLayoutItem>(16);
            __builder3.AddAttribute(17, "Caption", "Driver Online");
            __builder3.AddAttribute(18, "ColSpanMd", 12);
            __builder3.AddAttribute(19, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)delegate (object context)
            {
               return delegate (RenderTreeBuilder __builder4)
               {
                  // DriverOnline and DoorOnline are plain bools, so these two boxes show "No"
                  // rather than "Unknown" before any status arrives.
                  string text = (DriverOnline ? "Yes" : "No");
                  object value = text.Humanize();
                  __builder4.OpenComponent<DxTextBox>(20);
                  __builder4.AddAttribute(21, "CssClass", "input-field");
                  __builder4.AddAttribute(22, "ReadOnly", true);
                  __builder4.AddAttribute(23, "Text", value);
                  __builder4.CloseComponent();
               }
               ;
            }
            );
            __builder3.CloseComponent();
            __builder3.AddMarkupContent(24, "\r\n                ");
            __builder3.OpenComponent<DxFormLayoutItem>(25);
            __builder3.AddAttribute(26, "Caption", "Door Online");
            __builder3.AddAttribute(27, "ColSpanMd", 12);
            __builder3.AddAttribute(28, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)delegate (object context)
            {
               return delegate (RenderTreeBuilder __builder4)
               {
                  string text = (DoorOnline ? "Yes" : "No");
                  object value = text.Humanize();
                  __builder4.OpenComponent<DxTextBox>(29);
                  __builder4.AddAttribute(30, "CssClass", "input-field");
                  __builder4.AddAttribute(31, "ReadOnly", true);
                  __builder4.AddAttribute(32, "Text", value);
                  __builder4.CloseComponent();
               }
               ;
            }
            );
            __builder3.CloseComponent();
            __builder3.AddMarkupContent(33, "\r\n                ");
            __builder3.OpenComponent<DxFormLayoutItem>(34);
            __builder3.AddAttribute(35, "Caption", "Mode");
            __builder3.AddAttribute(36, "ColSpanMd", 12);
            __builder3.AddAttribute(37, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)delegate (object context)
            {
               return delegate (RenderTreeBuilder __builder4)
               {
                  // A null status or null mode falls back to "Unknown" before Humanize runs.
                  // Humanize turns underscored or PascalCase values into space-separated words.
                  string text = HardwareStatus?["mode"].WithDefault<string>() ?? "Unknown";
                  object value = text.Humanize();
                  __builder4.OpenComponent<DxTextBox>(38);
                  __builder4.AddAttribute(39, "CssClass", "input-field");
                  __builder4.AddAttribute(40, "ReadOnly", true);
                  __builder4.AddAttribute(41, "Text", value);
                  __builder4.CloseComponent();
               }
               ;
            }
            );
            __builder3.CloseComponent();
            __builder3.AddMarkupContent(42, "\r\n\r\n                ");
            __builder3.OpenComponent<DxFormLayoutItem>(43);
            __builder3.AddAttribute(44, "Caption", "Held");
            __builder3.AddAttribute(45, "ColSpanMd", 12);
            __builder3.AddAttribute(46, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)delegate (object context)
            {
               return delegate (RenderTreeBuilder __builder4)
               {
                  __builder4.OpenComponent<DxTextBox>(47);
                  __builder4.AddAttribute(48, "ReadOnly", true);
                  // Message appends "Open" to the prefix, so this box reads the "heldOpen" key.
                  __builder4.AddAttribute(49, "Text", Message(HardwareStatus, "held"));
                  __builder4.CloseComponent();
               }
               ;
            }
            );
            __builder3.CloseComponent();
            __builder3.AddMarkupContent(50, "\r\n\r\n                ");
            __builder3.OpenComponent<DxFormLayoutItem>(51);
            __builder3.AddAttribute(52, "Caption", "Forced");
            __builder3.AddAttribute(53, "ColSpanMd", 12);
            __builder3.AddAttribute(54, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)delegate (object context)
            {
               return delegate (RenderTreeBuilder __builder4)
               {
                  __builder4.OpenComponent<DxTextBox>(55);
                  __builder4.AddAttribute(56, "ReadOnly", true);
                  // Same lookup as the Held box, reading the "forceOpen" key.
                  __builder4.AddAttribute(57, "Text", Message(HardwareStatus, "force"));
                  __builder4.CloseComponent();
               }
               ;
            }
            );
            __builder3.CloseComponent();
            __builder3.AddMarkupContent(58, "\r\n\r\n                ");
            __builder3.OpenComponent<DxFormLayoutItem>(59);
            __builder3.AddAttribute(60, "Caption", "Decommissioned");
            __builder3.AddAttribute(61, "ColSpanMd", 12);
            __builder3.AddAttribute(62, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)delegate (object context)
            {
               return delegate (RenderTreeBuilder __builder4)
               {
                  __builder4.OpenComponent<DxTextBox>(63);
                  __builder4.AddAttribute(64, "CssClass", "input-field");
                  __builder4.AddAttribute(65, "ReadOnly", true);
                  __builder4.AddAttribute(66, "Text", DecommissionMessage(HardwareStatus));
                  __builder4.CloseComponent();
               }
               ;
            }
            );
            __builder3.CloseComponent();
         }
         );
         __builder2.CloseComponent();
         __builder2.CloseElement();
         __builder2.CloseElement();
      }
      );
      __builder.CloseComponent();
   }

   [CascadingParameter] public SystemHub SystemHub { get; set; }

   [Parameter] public object DataContext { get; set; }

   [Parameter] public DataObjects.Hardware.Status HardwareStatus { get; set; }

   public HardwareTreeItem Data => DataContext as HardwareTreeItem;

   /// <summary>
   /// Three outcomes: "Unknown" when no status has arrived yet, otherwise "Yes" or "No" from the
   /// decommissioned flag, with false supplied as the default for the lookup.
   /// </summary>
   private string DecommissionMessage(DataObjects.Hardware.Status status)
   {
      if (status == null)
         return "Unknown";
      return status["decommissioned"].WithDefault(defaultValue: false) ? "Yes" : "No";
   }

   /// <summary>
   /// Builds the key from the prefix, for example "held" becomes "heldOpen". It returns "Unknown"
   /// for a null status, otherwise "Yes" or "No", with false as the lookup's default.
   /// </summary>
   private string Message(DataObjects.Hardware.Status status, string prefix)
   {
      if (status == null)
         return "Unknown";
      return status[prefix + "Open"].WithDefault(defaultValue: false) ? "Yes" : "No";
   }

   /// <summary>
   /// Scans the same array twice. First, a "9:Driver" entry updates DriverOnline. Then the entry
   /// matching Data.Index replaces HardwareStatus and schedules a re-render. If the door entry is
   /// missing, the result is true only when a driver entry was present. In that case no re-render
   /// is scheduled here, so the new DriverOnline value shows on the next render. Example: an array
   /// holding only a driver entry returns true and leaves HardwareStatus unchanged.
   /// </summary>
   public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
   {
      // If several driver entries are present, only the first one counts.
      DataObjects.Hardware.Status driver = status.FirstOrDefault(p => p.Type == "9:Driver");

      if (driver != null)
         DriverOnline = driver["online"].WithDefault(false);

      var found = status.FirstOrDefault(s => s.Index == Data.Index);

      // Returning early here skips the HardwareStatus update and the StateHasChanged call.
      if (found == null)
         return driver != null;

      HardwareStatus = found;

      InvokeAsync(StateHasChanged);

      return true;
   }

   /// <summary>
   /// Recomputed on each render from HardwareStatus's online field. A null status, a missing value
   /// or false all give false.
   /// </summary>
   private bool DoorOnline
   {
      get
      {
         if (HardwareStatus == null)
            return false;

         bool? online = HardwareStatus["online"].WithDefault<bool?>();


         return online == true;
      }
   }

   /// <summary>
   /// Only OnInitializedAsync and UpdateStatus set this, so it stays false until a driver status is
   /// seen.
   /// </summary>
   private bool DriverOnline { get; set; }

   /// <summary>
   /// SystemHub must be cascaded before this runs, because its Statuses are read without a null
   /// check.
   /// </summary>
   protected override async Task OnInitializedAsync()
   {
      DataObjects.Hardware.Status driver = SystemHub.Statuses.Values.FirstOrDefault(p => p.Type == "9:Driver");

      // If no driver, then request isonas
      if (driver == null)
         await HttpClient.PostJSendAsync("/api/v2/hardware/isonas/status", null);
      else
         DriverOnline = driver["online"].WithDefault(false);
   }

   /// <summary>
   /// Used only for the isonas status request in OnInitializedAsync.
   /// </summary>
   [Inject] private HttpClient HttpClient { get; set; }

   [Inject] private IJSRuntime Runtime { get; set; }

   [Inject] private ILogger<Status> Logger { get; set; }
}
