/*
 * Renders the access view for one cardholder whose key arrives in the route as a short-guid
 * string. The page shows CardholderHasAccessTo only after loading is done and the user has the
 * PERSONNELTABA right. OnParametersSet converts Id to a Guid each time parameters are set, while
 * OnInitializedAsync loads the user info from the storage cache once.
 */
using Blazored.FluentValidation;
using BlazorStrap;
using Flex.Client.Components.Framework;
using Flex.Client.Components.InfoReady;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Extensions;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Flex.Client.ViewModels;
using Flex.Shared.DataObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using System.Text.Json;

namespace Flex.Client.Pages.CardHolders;

[Route("/cardholder/infoready/hasaccessto/{Id}")]
[Layout(typeof(Components.Layout.MainLayout))]
[Authorize]
public partial class HasAccessTo : LoadableComponent
{
    [Inject]
    private IStorageCaching _storage { get; set; }

    [Parameter]
    public string Id { get; set; }

    /// <summary>
    /// Recomputed on every parameter set, so navigating to another Id on this route updates the
    /// key.
    /// </summary>
    Guid uniqueKey;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Loading>(0);
        __builder.AddAttribute(1, "LoadStateProvider", LoadStateProvider);
        __builder.CloseComponent();

        var __loading = LoadStateProvider;
        if (__loading != null && !__loading.IsLoading)
        {
            // A null user info or a false PERSONNELTABA right shows NoAccess instead of the
            // cardholder view.
            if (_userInfo == null || !(bool)_userInfo[UserRights.PERSONNELTABA])
            {
                __builder.OpenComponent<NoAccess>(2);
                __builder.CloseComponent();
                return;
            }

            // Both a non-empty Id and a non-empty key are required. Otherwise only the Loading
            // component is emitted.
            if (!string.IsNullOrEmpty(Id) && uniqueKey != Guid.Empty)
            {
                __builder.OpenComponent<CardholderHasAccessTo>(3);
                __builder.AddAttribute(4, "UniqueKey", uniqueKey);
                __builder.CloseComponent();
            }
        }
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Converts the route string through an explicit cast to ShortGuid before taking its Guid.
        var id = (ShortGuid)Id;
        uniqueKey = id.Guid;
    }

    UserInfo _userInfo;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _userInfo = await _storage.Retrieve<UserInfo>(false);
    }
}
