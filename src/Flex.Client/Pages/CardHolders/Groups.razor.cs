/*
 * Renders a page that lists cardholder groups either as a grid of cards or as a striped table,
 * depending on the user's rights. OnInitializedAsync reads the user info and the group array from
 * the storage cache, bracketed by LoadingStarted and LoadingFinished. BuildRenderTree always emits
 * the Loading component and builds the rest of the page only once LoadStateProvider reports that
 * loading is over. The _cardView flag, switched by two toolbar buttons, chooses the layout. The
 * Add Group button opens the AddCardholderGroup modal through a captured reference, and that modal
 * is rendered only for users with the PersonnelAddGroup right.
 */
using Blazored.FluentValidation;
using BlazorStrap;
using Flex.Client.Components.Cardholders;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Extensions;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Flex.Client.ViewModels;
using Flex.Shared.DataObjects;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Text.Json;

namespace Flex.Client.Pages.CardHolders;

[Route("/cardholder/groups")]
[Layout(typeof(Components.Layout.MainLayout))]
[Authorize]
public partial class Groups : LoadableComponent
{
    /// <summary>
    /// View model whose UsesSegregation flag and Tenants list are passed straight through to the
    /// add-group modal.
    /// </summary>
    [Inject]
    private SearchViewModel _dataContext { get; set; }
    /// <summary>
    /// Cache that OnInitializedAsync reads the user info and the group list from.
    /// </summary>
    [Inject]
    private Services.Abstractions.IStorageCaching _storage { get; set; }
    [Inject]
    private HttpClient _httpClient { get; set; }

    /// <summary>
    /// True shows the card grid and false shows the table. Each toolbar button sets it from an
    /// EventCallback bound to this component, and that callback re-renders the page after the
    /// click.
    /// </summary>
    private bool _cardView = true;

    /// <summary>
    /// Filled by the reference capture inside the PersonnelAddGroup branch. It stays null for users
    /// without that right, and OnAddGroup allows for that.
    /// </summary>
    private AddCardholderGroup? _addCardholderGroupModal;

    /// <summary>
    /// The integer passed to each builder call identifies that call site so render trees can be
    /// diffed. These numbers must stay constant literals and unique within the method when the
    /// markup is edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The Loading component is emitted on every render, before any access check, so it is
        // present while data is still arriving.
        __builder.OpenComponent<Loading>(0);
        __builder.AddAttribute(1, "LoadStateProvider", LoadStateProvider);
        __builder.CloseComponent();

        var __loading = LoadStateProvider;
        // Nothing else is built while the provider is null or still loading, so _userInfo and
        // _personnelGroups are not read before OnInitializedAsync has assigned them.
        if (__loading != null && !__loading.IsLoading)
        {
            // A null user info or a false ViewPersonnel right leads to the NoAccess component.
            if (_userInfo == null || !(bool)_userInfo[UserRights.ViewPersonnel])
            {
                __builder.OpenComponent<NoAccess>(2);
                __builder.CloseComponent();
                // Returning here skips the header, the list and the add-group modal entirely.
                return;
            }

            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "container-fluid py-4 px-4");
            __builder.OpenComponent<PageHeader>(5);
            __builder.AddAttribute(6, "Title", "Cardholder Groups");
            __builder.AddAttribute(7, "Subtitle", "Listed below are all cardholder groups");
            __builder.AddAttribute(8, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<BSButton>(9);
                __builder2.AddAttribute(10, "Color", BlazorStrap.Color.Primary);
                __builder2.AddAttribute(11, "Class", "ml-2");
                // The click handler is OnAddGroup, which is a no-op when the modal was never
                // rendered.
                __builder2.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddGroup));
                __builder2.AddAttribute(13, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(14, "Add Group");
                }
                           ));
                __builder2.CloseComponent();
            }

           ));
            __builder.CloseComponent();

            // When the cache returned no group array, the toolbar and the list are left out, but
            // the header and its Add Group button still render inside the container that is closed
            // further down.
            if (_personnelGroups != null)
            {
                __builder.OpenElement(15, "div");
                __builder.AddAttribute(16, "class", "d-flex flex-row media-body justify-content-end align-items-center border-bottom mb-3 pb-1");
                __builder.OpenComponent<BSButton>(17);
                __builder.AddAttribute(18, "Color", BlazorStrap.Color.Light);
                // The two buttons get opposite class strings, so exactly one carries "active". For
                // example, with _cardView false the list button is "mr-2 tool active" and the grid
                // button is "mr-2 tool".
                __builder.AddAttribute(19, "Class", _cardView ? "mr-2 tool" : "mr-2 tool active");
                __builder.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs p) =>
                {
                    _cardView = false;

                }

               ));
                __builder.AddAttribute(21, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.AddMarkupContent(22, "<i class=\"fad fa-list\"></i>");
                }
                           ));
                __builder.CloseComponent();
                __builder.AddMarkupContent(23, "\r\n                    ");
                __builder.OpenComponent<BSButton>(24);
                __builder.AddAttribute(25, "Color", BlazorStrap.Color.Light);
                __builder.AddAttribute(26, "Class", _cardView ? "mr-2 tool active" : "mr-2 tool");
                __builder.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs p) =>
                {
                    _cardView = true;

                }

               ));
                __builder.AddAttribute(28, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.AddMarkupContent(29, "<i class=\"fad fa-th\"></i>");
                }
                           ));
                __builder.CloseComponent();
                __builder.CloseElement();

                __builder.OpenComponent<BSRow>(30);
                __builder.AddAttribute(31, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    if (_cardView)
                    {
                        // Groups whose UniqueKey is Guid.Empty are left out. The table branch
                        // applies the same filter, so both views show the same set.
                        foreach (var p in _personnelGroups.Where(p => p.UniqueKey != Guid.Empty))
                        {
                            __builder2.OpenComponent<BSCol>(32);
                            // Bootstrap-style column spans out of 12. A span of 3 gives four cards
                            // per row on XL and LG, 4 gives three on MD, and 6 gives two on SM.
                            __builder2.AddAttribute(33, "XL", "3");
                            __builder2.AddAttribute(34, "LG", "3");
                            __builder2.AddAttribute(35, "MD", "4");
                            __builder2.AddAttribute(36, "SM", "6");
                            __builder2.AddAttribute(37, "Class", "mb-4");
                            __builder2.AddAttribute(38, "ChildContent", (RenderFragment)((__builder3) =>
                            {
                                __builder3.OpenComponent<Components.Shared.Card>(39);
                                __builder3.AddAttribute(40, "Class", "hoverable border-secondary");
                                __builder3.AddAttribute(41, "ChildContent", (RenderFragment)((__builder4) =>
                                {
                                    __builder4.OpenComponent<BSRow>(42);
                                    __builder4.AddAttribute(43, "Class", "px-3");
                                    __builder4.AddAttribute(44, "ChildContent", (RenderFragment)((__builder5) =>
                                    {
                                        __builder5.AddMarkupContent(45, "<div class=\"px-1\"><i class=\"fad fa-users fa-4x\"></i></div>\r\n                                        ");
                                        __builder5.OpenElement(46, "div");
                                        __builder5.AddAttribute(47, "class", "px-1");
                                        __builder5.OpenElement(48, "h4");
                                        __builder5.AddAttribute(49, "class", "mb-2");
                                        __builder5.OpenElement(50, "b");
                                        __builder5.OpenElement(51, "a");
                                        // Each card links to the group detail route using the
                                        // key's ToShortGuid form.
                                        __builder5.AddAttribute(52, "href", "/cardholder/group/" + p.UniqueKey.ToShortGuid());
                                        __builder5.AddContent(53, p.Name);
                                        __builder5.CloseElement();
                                        __builder5.CloseElement();
                                        __builder5.CloseElement();
                                        __builder5.AddMarkupContent(54, "\r\n                                            ");
                                        __builder5.OpenElement(55, "p");
                                        __builder5.AddAttribute(56, "class", "xsmall mb-1");
                                        // Humanizer ToQuantity pluralises the noun by count, so 1
                                        // gives "1 cardholder" and 0 or 5 give "0 cardholders" and
                                        // "5 cardholders".
                                        __builder5.AddContent(57, "cardholder".ToQuantity(p.MemberCount));
                                        __builder5.AddMarkupContent(58, " in this group\r\n                                            ");
                                        __builder5.CloseElement();
                                        __builder5.CloseElement();
                                    }
                                               ));
                                    __builder4.CloseComponent();
                                }
                                           ));
                                __builder3.CloseComponent();
                            }
                                       ));
                            __builder2.CloseComponent();
                        }
                    }
                    else
                    {
                        __builder2.OpenComponent<BSTable>(59);
                        __builder2.AddAttribute(60, "Class", "search-result");
                        __builder2.AddAttribute(61, "IsStriped", true);
                        __builder2.AddAttribute(62, "ChildContent", ((RenderFragment)((__builder3) =>
                        {
                            __builder3.AddMarkupContent(63, "<thead><tr><th scope=\"col\">Name</th>\r\n                                <th scope=\"col\">Description</th>\r\n                                <th scope=\"col\">Members</th>\r\n                                <th scope=\"col\">Action</th></tr></thead>\r\n                            ");
                            __builder3.OpenElement(64, "tbody");
                            // The loop variable is g, while the filter lambda reuses the name p
                            // for its own parameter.
                            foreach (var g in _personnelGroups.Where(p => p.UniqueKey != Guid.Empty))
                            {
                                __builder3.OpenElement(65, "tr");
                                __builder3.OpenElement(66, "td");
                                __builder3.AddAttribute(67, "class", "small");
                                __builder3.OpenElement(68, "b");
                                __builder3.OpenElement(69, "a");
                                // Uses the same link format as the card view, so both layouts lead
                                // to the same group page.
                                __builder3.AddAttribute(70, "href", "/cardholder/group/" + g.UniqueKey.ToShortGuid());
                                __builder3.AddContent(71, g.Name);
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(72, "\r\n                                    ");
                                __builder3.OpenElement(73, "td");
                                __builder3.AddAttribute(74, "class", "small");
                                __builder3.AddContent(75, g.Description);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(76, "\r\n                                    ");
                                __builder3.OpenElement(77, "td");
                                __builder3.AddAttribute(78, "class", "small");
                                __builder3.AddContent(79, "cardholder".ToQuantity(g.MemberCount));
                                __builder3.CloseElement();
                                // Each row ends with an empty cell under the Action header.
                                __builder3.AddMarkupContent(80, "\r\n                                    <td class=\"small\"></td>");
                                __builder3.CloseElement();
                            }
                            __builder3.CloseElement();
                        }
                        ))
                            );
                        __builder2.CloseComponent();
                    }
                }
                           ));
                __builder.CloseComponent();
            }
            // Closes the container div opened after the access check, whether or not the group
            // list was rendered.
            __builder.CloseElement();

            // Only users with the PersonnelAddGroup right get the modal. For everyone else the
            // reference stays null and the Add Group button does nothing.
            if (_userInfo != null && (bool)_userInfo[UserRights.PersonnelAddGroup])
            {
                // The user info is cascaded to the modal and everything beneath it.
                __builder.OpenComponent<CascadingValue<Client.DataObjects.Privileges.UserInfo>>(81);
                __builder.AddAttribute(82, "Value", _userInfo);
                __builder.AddAttribute(83, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<AddCardholderGroup>(84);
                    // The modal receives the same group array the page lists, which may be null.
                    __builder2.AddAttribute(85, "Groups", _personnelGroups);
                    __builder2.AddAttribute(86, "UsesSegregation", _dataContext.UsesSegregation);
                    __builder2.AddAttribute(87, "Tenants", _dataContext.Tenants);
                    __builder2.AddComponentReferenceCapture(88, (__value) =>
                    {
                        _addCardholderGroupModal = (Client.Components.Cardholders.AddCardholderGroup)__value;
                    }
                                                           );
                    __builder2.CloseComponent();
                }
                           ));
                __builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Stays null until OnInitializedAsync assigns it, and stays null if the cache holds no group
    /// array.
    /// </summary>
    private IEnumerable<PersonnelGroup> _personnelGroups;
    private UserInfo _userInfo;

    /// <summary>
    /// Loading is marked as started before either cache read and finished after both. If either
    /// await throws, LoadingFinished is not reached and the exception propagates.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Base initialization runs before the load state is touched.
        await base.OnInitializedAsync();

        LoadState.LoadingStarted();

        _userInfo = await _storage.Retrieve<UserInfo>(false);

        // The group array is read after the user info, one awaited call at a time.
        _personnelGroups = await _storage.Retrieve<PersonnelGroup[]>(false);

        LoadState.LoadingFinished();
    }

    private Task OnAddGroup()
    {
        // The null-conditional plus ?? hands back a completed task when the modal reference is
        // null, so the click callback always gets a task to await.
        return _addCardholderGroupModal?.Show() ?? Task.CompletedTask;
    }
}
