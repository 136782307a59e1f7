/*
 * Renders an alarm's action menu as a BlazorStrap dropdown, built by hand in the render tree. When
 * both an alarm and the stored user info are present, it adds Acknowledge, Clear and Dismiss
 * items. Each item is enabled by the alarm's status and a user right, and each click goes to the
 * AlarmHandling component passed in. Any ChildContent is added below a divider, and the user info
 * is reloaded from storage every time parameters are set.
 */
using BlazorStrap;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Flex.Client.Components.Transactions;

[Authorize]
public class AlarmActions : ComponentBase
{
    [CascadingParameter] private Task<AuthenticationState> authenticationStateTask { get; set; } = null!;
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public Alarm? Data { get; set; }

    [Parameter] public AlarmHandling AlarmHandling { get; set; } = null!;

    [Inject] private IStorageCaching _storage { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    private UserInfo? _userInfo;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSDropdown>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(dropdown =>
        {
            dropdown.OpenComponent<BSDropdownToggle>(2);
            dropdown.AddAttribute(3, "Class", "btn-link");
            dropdown.AddAttribute(4, "data-display", "static");
            dropdown.AddAttribute(5, "ChildContent", (RenderFragment)(toggle =>
                toggle.AddMarkupContent(6, "<i class=\"fad fa-ellipsis-v-alt\"></i>")));
            dropdown.CloseComponent();

            dropdown.OpenComponent<BSDropdownMenu>(7);
            dropdown.AddAttribute(8, "Class", "dropdown-menu-lg-right");
            dropdown.AddAttribute(9, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<BSDropdown>(10);
                menu.AddAttribute(11, "ChildContent", (RenderFragment)(items =>
                {
                    // The disabled checks below dereference _userInfo with the null-forgiving
                    // operator, so items are built only once it has loaded.
                    if (Data != null && _userInfo != null)
                    {
                        // Starting sequences are 10 apart because AddActionItem claims four in a
                        // row: 20 uses 20 to 23, so Clear can start at 30.
                        AddActionItem(items, 20, AcknowledgeIsDisabled(), () => AlarmHandling.Acknowledge(Data!), "Acknowledge...");
                        AddActionItem(items, 30, ClearIsDisabled(), () => AlarmHandling.Clear(Data!), "Clear...");
                        AddActionItem(items, 40, DismissIsDisabled(), () => AlarmHandling.Dismiss(Data!), "Dismiss...");
                    }

                    // The divider is added only when caller content exists, so it separates the
                    // built-in actions from that content.
                    if (ChildContent != null)
                    {
                        items.OpenComponent<BSDropdownItem>(50);
                        items.AddAttribute(51, "IsDivider", true);
                        items.CloseComponent();
                        items.AddContent(52, ChildContent);
                    }
                }));
                menu.CloseComponent();
            }));
            dropdown.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds one clickable item using sequence numbers sequence to sequence+3; the text fragment has
    /// its own builder, so it restarts at 0.
    /// </summary>
    private void AddActionItem(RenderTreeBuilder builder, int sequence, bool isDisabled, Func<Task> onClick, string text)
    {
        builder.OpenComponent<BSDropdownItem>(sequence);
        builder.AddAttribute(sequence + 1, "IsDisabled", isDisabled);
        builder.AddAttribute(sequence + 2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(item => item.AddContent(0, text)));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        _userInfo = await _storage.Retrieve<UserInfo>();
    }

    /// <summary>
    /// Acknowledge is enabled only for an alarm in Alarm or ReturnToNormal status whose
    /// priority-mapped ACK right is set for the user; a null alarm or any other status keeps it
    /// disabled.
    /// </summary>
    private bool AcknowledgeIsDisabled()
    {
        if (Data != null )
        {
            if (Data.Status == AlarmStatus.Alarm || Data.Status == AlarmStatus.ReturnToNormal)
            {
                return !_userInfo![Data.PriorityToRight(UserRights.ALLOWACK1)].AsBool();
            }
        }

        return true;
    }

    private bool ClearIsDisabled()
    {
        // Clear uses the same right as acknowledge but needs Normal status; the null test comes
        // first, so the short-circuit stops before Data is dereferenced.
        return Data == null || Data.Status != AlarmStatus.Normal || !_userInfo![Data.PriorityToRight(UserRights.ALLOWACK1)].AsBool();
    }

    private bool DismissIsDisabled()
    {
        // Dismiss checks only the purge right for the alarm's priority, whatever its status.
        return Data == null || !_userInfo![Data.PriorityToRight(UserRights.ALLOWPURGE1)].AsBool();
    }
}
