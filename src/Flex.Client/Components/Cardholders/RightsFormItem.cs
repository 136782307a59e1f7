/*
 * Renders a DevExpress form layout item whose visibility and template depend on one of the user's
 * rights. OnParametersSetAsync finds that right in the cascaded UserInfo, or in the one loaded
 * from storage, and sets two private flags. BuildRenderTree reads those flags: it renders nothing
 * when the item is hidden and passes DisabledTemplate in place of Template when the item is
 * disabled. All layout parameters go to the inner item unchanged.
 */
using DevExpress.Blazor;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Cardholders;

public class RightsFormItem : ComponentBase
{
    /// <summary>
    /// Starts true, so an item with no right to check, or with no matching entry, is shown.
    /// </summary>
    private bool _isVisible = true;
    private bool _isDisabled;
    private const int DefaultColSpanMd = 6;


    [Inject] public IStorageCaching Storage { get; set; } = null!;
    [CascadingParameter] public UserInfo? UserInfo { get; set; }

    [Parameter] public UserRights Right { get; set; } = UserRights.None;
    [CascadingParameter(Name="EditMode")] public bool EditMode { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public RenderFragment<object>? Template { get; set; }
    [Parameter] public RenderFragment<object>? DisabledTemplate { get; set; }


    [Parameter] public string? Field { get; set; }
    [Parameter] public string? Caption { get; set; }
    [Parameter] public string? CaptionFor { get; set; }
    [Parameter] public int ColSpanXl { get; set; }
    [Parameter] public int ColSpanLg { get; set; }
    [Parameter] public int ColSpanMd { get; set; }
    [Parameter] public int ColSpanSm { get; set; }
    [Parameter] public int ColSpanXs { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public string? CaptionCssClass { get; set; }
    [Parameter] public bool BeginRow { get; set; }
    [Parameter] public bool Visible { get; set; } = true;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Skips the right check. The flags keep whatever values they already had.
        if (Right == UserRights.None)
        {
            return;
        }

        // Loads from storage only when no UserInfo was cascaded, and keeps the result in the
        // property for later passes.
        UserInfo ??= await Storage.Retrieve<UserInfo>(false);
        var right = UserInfo[Right];
        // When the user has no entry for this right, both flags keep their previous values.
        if (right == null)
        {
            return;
        }

        // If we got here, we have sufficient info to determine if the 
        // field should be visible and/or disabled.
        _isVisible = false;
        _isDisabled = false;
        // Any right type not handled below leaves the item hidden, because visibility was reset to
        // false just above.
        switch (right.Type)
        {
            case UserInfo.RightType.Boolean:
                _isVisible = right.AsBool();
                break;
            case UserInfo.RightType.ReadWrite:
                var state = right.AsState();
                _isVisible = state is UserInfo.ReadWriteState.ReadOnly or UserInfo.ReadWriteState.ReadWrite;
                // A ReadOnly right is disabled in both modes. A ReadWrite right is enabled in both
                // modes. Other states hide the item, so the disabled value does not matter for
                // them.
                _isDisabled = EditMode ?
                    state != UserInfo.ReadWriteState.ReadWrite :
                    state == UserInfo.ReadWriteState.ReadOnly;
                break;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Both the Visible parameter and the user's right must allow the item.
        if (!Visible || !_isVisible)
        {
            return;
        }

        // The sequence numbers come from a running counter. The two Template branches below share
        // the same number, so the order stays the same on each render.
        var index = 0;
        builder.OpenComponent<DxFormLayoutItem>(index++);
        builder.AddAttribute(index++, nameof(Field), Field);
        builder.AddAttribute(index++, nameof(Caption), Caption);
        // Always true here, because hidden items returned above.
        builder.AddAttribute(index++, nameof(Visible), true);
        builder.AddAttribute(index++, nameof(CaptionFor), CaptionFor);
        builder.AddAttribute(index++, nameof(ColSpanLg), ColSpanLg);
        builder.AddAttribute(index++, nameof(ColSpanMd), ColSpanMd);
        builder.AddAttribute(index++, nameof(ColSpanSm), ColSpanSm);
        builder.AddAttribute(index++, nameof(ColSpanXl), ColSpanXl);
        builder.AddAttribute(index++, nameof(ColSpanXs), ColSpanXs);
        builder.AddAttribute(index++, nameof(CssClass), CssClass);
        builder.AddAttribute(index++, nameof(CaptionCssClass), CaptionCssClass);
        builder.AddAttribute(index++, nameof(BeginRow), BeginRow);
        // With no DisabledTemplate, a disabled item uses the normal Template.
        if (_isDisabled && DisabledTemplate != null)
        {
            builder.AddAttribute(index++, nameof(Template), DisabledTemplate);
        }
        else
        {
            builder.AddAttribute(index++, nameof(Template), Template);
        }
        builder.AddContent(index, ChildContent);
        builder.CloseComponent();
    }
}
