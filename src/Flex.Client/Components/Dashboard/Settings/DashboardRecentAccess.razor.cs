/*
 * Edits the settings of the first RecentAccess widget in the cascaded widget array. A tree
 * selection sets the current hardware item, and the toggle then adds or removes that item in the
 * widget's hardware list by UniqueKey. Save posts the settings to a route built from the widget
 * name, while Slide shows or hides a side panel.
 */
using Flex.Client.Components.Framework;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Flex.Shared;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CurrieTechnologies.Razor.SweetAlert2;
using BlazorComponentUtilities;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Web;

namespace Flex.Client.Components.Dashboard.Settings
{
    [Authorize]
    public partial class DashboardRecentAccess : LoadableComponent
    {
        [Inject] private ILogger<DashboardRecentAccess> Logger { get; set; }
        [Inject] private HttpClient HttpClient { get; set; }

        [CascadingParameter] private IDashboardWidget[] Widgets { get; set; }

        string[] TreeFilter = new string[] { "Door" };


        private void TreeSelectionChanged(HardwareTreeItem args)
        {
            // ToggleChanged reads this item, so a selection must happen before the toggle is used.
            selectedItem = args;
        }

        private void ToggleChanged(bool isChecked)
        {
            if (isChecked)
            {
                // Matching on UniqueKey rather than reference keeps a re-selected item from being
                // added twice.
                if (widget.Settings.Hardware.All(p => p.UniqueKey != selectedItem.UniqueKey))
                {
                    widget.Settings.Hardware.Add(selectedItem);
                }
            }
            else
            {
                widget.Settings.Hardware.Remove(widget.Settings.Hardware.FirstOrDefault(p => p.UniqueKey == selectedItem.UniqueKey));
            }
        }

        RecentAccess widget;
        HardwareTreeItem selectedItem;
        int cols = 9;
        bool open = true;
        void Slide()
        {
            open = !open;
            // Closing the panel changes cols from 9 to 12, and reopening sets it back to 9.
            cols = open ? 9 : 12;
            StateHasChanged();
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Stays null when no RecentAccess widget is present, which Save checks for.
            widget = Widgets
                .OfType<RecentAccess>()
                .FirstOrDefault();
        }

        private async Task Save()
        {
            if (widget == null)
            {
                return;
            }
            LoadState.LoadingStarted();
            try
            {
                await HttpClient.PostJSendAsync($"UI/Dashboard/{widget.Name}", widget.Settings);
            }
            finally
            {
                // Runs even if the post throws, so the loading state always ends.
                LoadState.LoadingFinished();
            }
        }
    }
}
