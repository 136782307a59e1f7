/*
 * Renders one CredentialDetails child for each credential in Data, all inside a single full-width
 * Bootstrap row and column. Each child gets the access level groups stored under its credential's
 * unique key. Its edit and delete callbacks change Data in place and then raise DataChanged with
 * that same object, so the parent's binding sees the update. Refresh re-renders the list when it
 * is triggered from outside the normal event flow.
 */
using BlazorStrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Flex.API.DataObjects;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.Extensions;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;

namespace Flex.Client.Components.Cardholders;

[Authorize]
public class CredentialsDetails : ComponentBase
{
    #region Parameters

    [Parameter]
    public DetailResult Data { get; set; } = default!;
    [Parameter]
    public EventCallback<DetailResult> DataChanged { get; set; }
    [Parameter]
    public bool Visible { get; set; }

    #endregion

    #region Fields

    private AccessLevelGroup[] _accessLevelGroups = default!;

    #endregion

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSRow>(0);
        // Hiding the row with the d-none class keeps the children in the render tree, so they keep
        // their state while the section is toggled off.
        builder.AddAttribute(1, "Class", Visible ? string.Empty : "d-none");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(rowBuilder =>
        {
            rowBuilder.OpenComponent<BSCol>(3);
            rowBuilder.AddAttribute(4, "XS", "12");
            rowBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(colBuilder =>
            {
                // Credentials must be non-null here; the null-forgiving operator only silences the
                // compiler warning.
                foreach (var item in Data.Credentials!)
                {
                    colBuilder.OpenComponent<CredentialDetails>(6);
                    colBuilder.AddAttribute(7, "Data", item);
                    colBuilder.AddAttribute(8, "AccessLevelGroups", AccessLevelGroups(item.UniqueKey!.Value));
                    colBuilder.AddAttribute(9, "AccessLevelGroupsChanged",
                        EventCallback.Factory.Create<List<AccessLevelGroup>>(this, p => AccessLevelsChanged(item.UniqueKey!.Value, p)));
                    colBuilder.AddAttribute(10, "OnDelete", EventCallback.Factory.Create<Credential>(this, CredentialDeleted));
                    colBuilder.CloseComponent();
                }
            }));
            rowBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Removes the credential and the group and level entries under its key together, so no
    /// dictionary entries are left for a credential that no longer exists.
    /// </summary>
    private Task CredentialDeleted(Credential credential)
    {
        Data.Credentials!.Remove(credential);
        Data.AccessLevelGroups!.Remove(credential.UniqueKey!.Value);
        Data.AccessLevels!.Remove(credential.UniqueKey!.Value);

        return DataChanged.InvokeAsync(Data);
    }

    private List<AccessLevelGroup> AccessLevelGroups(Guid uniqueKey)
    {
        // For a credential with no stored entry, a new empty list is returned but not saved in
        // Data; it only gets stored once AccessLevelsChanged writes it.
        return Data.AccessLevelGroups.TryGetValue(uniqueKey, out var groups) ? groups : new List<AccessLevelGroup>();
    }

    private Task AccessLevelsChanged(Guid uniqueKey, List<AccessLevelGroup> groups)
    {
        // The indexer adds the key if it is missing and replaces the list if it is present.
        Data.AccessLevelGroups[uniqueKey] = groups;
        return DataChanged.InvokeAsync(Data);
    }

    public void Refresh()
    {
        // InvokeAsync runs StateHasChanged on the renderer's context, so Refresh can be called
        // from any thread; the returned task is not awaited.
        InvokeAsync(StateHasChanged);
    }

    #region Injects

    [Inject]
    private IStorageCaching Storage { get; set; } = default!;
    [Inject]
    private ILogger<CredentialsDetails> Logger { get; set; } = default!;
    [Inject]
    private HttpClient HttpClient { get; set; } = default!;

    #endregion
}
