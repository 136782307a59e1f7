/*
 * Renders a DevExpress combo box for choosing a DoorMode, built in code rather than markup. Each
 * mode is wrapped in a DoorModeWrapper that carries the label the list shows, and _data fixes the
 * items and their order. The parent binds through SelectedItem and SelectedItemChanged. Rendering
 * maps the current mode to its wrapper, and a pick in the list writes the wrapper's mode back and
 * raises the callback.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Blazor;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Templates.Doors;

[Authorize]
public class DoorModeComboBox : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxComboBox<DoorModeWrapper, DoorModeWrapper>>(0);
        builder.AddAttribute(1, "Data", _data);
        // The text field is named by string, so this value must match the DisplayText property
        // name on the wrapper.
        builder.AddAttribute(2, "TextFieldName", "DisplayText");
        builder.AddAttribute(3, "Value", DxSelectedItem);
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<DoorModeWrapper>(this, DxComboBoxSelectedItemChanged));
        builder.CloseComponent();
    }

    [Parameter]
    public DoorMode SelectedItem { get; set; }

    [Parameter]
    public EventCallback<DoorMode> SelectedItemChanged { get; set; }

    private DoorModeWrapper DxSelectedItem
    {
        // The matching _data entry is returned so the combo box finds it among its items; a new
        // wrapper is built only for a mode that is not in the list.
        get => _data.FirstOrDefault(x => x.Mode == SelectedItem) ?? new() { Mode = SelectedItem };
        set => SelectedItem = value.Mode;
    }

    private void DxComboBoxSelectedItemChanged(DoorModeWrapper value)
    {
        // The local value is set before the callback, so the next render shows the pick even when
        // the parent does not pass a new value back.
        SelectedItem = value.Mode;
        SelectedItemChanged.InvokeAsync(SelectedItem);
    }

    class DoorModeWrapper
    {
        private string _displayText;

        public DoorMode Mode { get; set; }
        public string DisplayText
        {
            get
            {
                // A wrapper with no label, such as the one DxSelectedItem builds for a mode
                // missing from _data, falls back to the humanized enum name in title case.
                if (string.IsNullOrEmpty(_displayText))
                    return Mode.Humanize().Transform(To.TitleCase);

                return _displayText;
            }

            set
            {
                _displayText = value;
            }
        }
    }

    /// <summary>
    /// The order here is the order of the items in the drop-down.
    /// </summary>
    private IEnumerable<DoorModeWrapper> _data = new DoorModeWrapper[]
    {
        new() { Mode = DoorMode.Disable, DisplayText = "Disabled" },
        new() { Mode = DoorMode.Unlocked, DisplayText = "Unlocked" },
        new() { Mode = DoorMode.Locked, DisplayText = "Locked" },
        new() { Mode = DoorMode.FacilityCodeOnly, DisplayText = "Facility Code" },
        new() { Mode = DoorMode.CardOnly, DisplayText = "Credential Only" },
        new() { Mode = DoorMode.PinOnly, DisplayText = "PIN Only" },
        new() { Mode = DoorMode.CardAndPinRequired, DisplayText = "Credential AND PIN" },
        new() { Mode = DoorMode.CardOrPinRequired, DisplayText = "Credential OR PIN" }
    };
}
