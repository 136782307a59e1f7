/*
 * Chooses what an authorized user sees from the cached user record: a loading screen until the
 * record arrives, the full page frame when web use is allowed and a profile is set, or a message
 * card with a log-out button otherwise. OnInitializedAsync fills _userInfo, and BuildRenderTree
 * branches on it. The frame places Sidebar, Navbar and the routed Body inside SystemHub. The
 * sidebar's open state lives here and is flipped through a callback handed to Navbar. The card's
 * log-out button clears the cached record, records sign-out state and redirects to the logout
 * route.
 */
using BlazorStrap;
using Flex.Client.Components.Server;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Logging;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace Flex.Client.Components.Layout
{
    [Authorize]
    public class MainLayout : LayoutComponentBase
    {
        /// <summary>
        /// Emitted as one raw markup block while _userInfo is still null.
        /// </summary>
        private const string LoadingScreenMarkup =
            "<div class=\"pg-loading-screen pg-loading\" style=\"background-color: rgb(0, 127, 163);\"><div class=\"pg-loading-inner\"><div class=\"pg-loading-center-outer\"><div class=\"pg-loading-center-middle\"><h1 class=\"pg-loading-logo-header\"><img class=\"pg-loading-logo\" src=\"assets/icons/prilario-logo-loading.gif\"></h1>\r\n                    <div class=\"pg-loading-html pg-loaded\"><p class=\"loading-message text-white\"><span id=\"Progress-report\">Please Wait</span></p></div></div></div></div></div>";

        /// <summary>
        /// Null until OnInitializedAsync's storage read completes; BuildRenderTree treats null as
        /// still loading, so a null result from storage keeps the loading screen up.
        /// </summary>
        private UserInfo _userInfo;
        [Inject] private ILogger<MainLayout> _logger { get; set; }
        /// <summary>
        /// Recomputed on each read and applied to the #wrapper element, for example "d-flex" when
        /// the sidebar is closed and "d-flex toggled" when IsOpen is true.
        /// </summary>
        private string ClassName => new BlazorComponentUtilities.CssBuilder("d-flex")
                                .AddClass("toggled", IsOpen)
                                .Build();
        private bool IsOpen { get; set; }
        /// <summary>
        /// Navbar invokes this through an EventCallback whose receiver is this layout, so after the
        /// flip the layout re-renders and ClassName picks up the new state.
        /// </summary>
        private void OnSidebarToggleClick(MouseEventArgs e) => IsOpen = !IsOpen;

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The first render happens before the awaited storage read in OnInitializedAsync
            // finishes, so this branch shows the loading screen until the read completes and a
            // second render follows.
            if (_userInfo == null)
            {
                builder.AddMarkupContent(0, LoadingScreenMarkup);
                return;
            }

            // AllowWebUse and the profile give four cases: both present shows the app, a profile
            // without web use shows the not-allowed card, web use without a profile shows the
            // waiting card, and neither falls to the unknown-error card.
            var hasProfile = !string.IsNullOrEmpty(_userInfo.Profile);

            if (_userInfo.AllowWebUse && hasProfile)
            {
                builder.OpenComponent<SystemHub>(1);
                // Nested fragments build #wrapper, which holds the sidebar and
                // #page-content-wrapper, and that in turn holds the navbar above a content div.
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(hub =>
                {
                    hub.OpenComponent<BSTag>(3);
                    hub.AddAttribute(4, "TagType", TagType.Division);
                    hub.AddAttribute(5, "Class", ClassName);
                    hub.AddAttribute(6, "id", "wrapper");
                    hub.AddAttribute(7, "ChildContent", (RenderFragment)(wrapper =>
                    {
                        wrapper.OpenComponent<Sidebar>(8);
                        wrapper.CloseComponent();
                        wrapper.AddMarkupContent(9, "\r\n\r\n            ");
                        wrapper.OpenComponent<BSTag>(10);
                        wrapper.AddAttribute(11, "TagType", TagType.Division);
                        wrapper.AddAttribute(12, "id", "page-content-wrapper");
                        wrapper.AddAttribute(13, "ChildContent", (RenderFragment)(page =>
                        {
                            page.OpenComponent<Navbar>(14);
                            page.AddAttribute(15, "OnSidebarToggleClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSidebarToggleClick));
                            page.CloseComponent();
                            page.AddMarkupContent(16, "\r\n\r\n                ");
                            page.OpenComponent<BSTag>(17);
                            page.AddAttribute(18, "TagType", TagType.Division);
                            page.AddAttribute(19, "Class", "content-fluid");
                            page.AddAttribute(20, "style", "height: calc(100vh - 46.1875px)");
                            // Body, the page picked by the router, is rendered only in this
                            // branch, so no page content appears on the loading screen or the
                            // message cards.
                            page.AddAttribute(21, "ChildContent", (RenderFragment)(content => content.AddContent(22, Body)));
                            page.CloseComponent();
                        }));
                        wrapper.CloseComponent();
                    }));
                    hub.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else if (!_userInfo.AllowWebUse && hasProfile)
            {
                RenderMessageCard(builder, "Operator Not Allowed.",
                    "<p class=\"text-muted\">You are currently authenticated. However, you are not allowed to use FusionX. Please see your administrator and have them enabled \"Allow FusionX Access\" on your operator settings.</p>\r\n                                ",
                    "<p><img class=\"img-fluid\" src=\"/images/draravan/Allow FusionX Access.png\" alt=\"Allow FusionX Access\"></p>\r\n                                ");
            }
            else if (_userInfo.AllowWebUse && !hasProfile)
            {
                RenderMessageCard(builder, "Operator Authenticated.",
                    "<p class=\"text-muted\">You are currently authenticated and granted access to the system. However, an administrator has not assigned your account an operator profile yet, determining what you are allowed to do.</p>\r\n                                ",
                    "<p class=\"text-muted\">Please wait, or see your administrator.</p>\r\n                                ");
            }
            else
            {
                RenderMessageCard(builder, "Unknown Error.",
                    "<p class=\"text-muted\">There is an unknown reason why we can't display FusionX. Please check the browser console log.</p>\r\n                                ");
            }
        }

        /// <summary>
        /// Builds a centered card with the logo, the title and each message, then a log-out button;
        /// the title and messages go in as raw HTML without encoding.
        /// </summary>
        private void RenderMessageCard(RenderTreeBuilder builder, string title, params string[] messages)
        {
            // Sequence numbers start at 100 so they stay apart from the ones BuildRenderTree uses.
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "loading-overlay");
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "col-md-4 mx-auto");
            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "card-group");
            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "card p-4 bg-white text-dark");
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "card-body text-center");
            builder.AddMarkupContent(110, "<img class=\"img-fluid\" src=\"/images/brand/logo.png\" alt=\"Flex UI logo\">\r\n                        ");
            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "card-body");
            builder.AddMarkupContent(113, $"<p class=\"text-muted\">{title}</p>\r\n                            ");
            builder.OpenElement(114, "div");
            foreach (var message in messages)
            {
                builder.AddMarkupContent(115, message);
            }
            builder.OpenElement(116, "button");
            builder.AddAttribute(117, "class", "btn btn-link");
            // The button runs BeginSignOut, the same sign-out steps Navbar uses.
            builder.AddAttribute(118, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BeginSignOut));
            builder.AddMarkupContent(119, "\r\n                                    Log out\r\n                                ");
            // Eight closes, one for each element opened above, innermost first, starting with the
            // button.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        #endregion

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();



            // Assigning here, after the await, is what moves rendering off the loading screen.
            _userInfo = await _storage.Retrieve<UserInfo>(false,null);


        }

        #region Sign Out

        [Inject] private SignOutSessionStateManager _signOutManager { get; set; }
        [Inject] private NavigationManager _navigation { get; set; }
        [Inject] private IStorageCaching _storage { get; set; }

        /// <summary>
        /// A failure to clear storage is only logged, so sign-out state is still set and navigation
        /// still happens.
        /// </summary>
        private async Task BeginSignOut(MouseEventArgs args)
        {
            try
            {
                //Invalidate - if it's cached: We're logging out, so we shouldn't be cached any longer.
                await _storage.Remove<UserInfo>();
            }
            catch (Exception err)
            {
                _logger.LogError(err);
            }

            // Must come before the navigation, because the authentication logout page checks this
            // state to confirm that the app started the sign-out.
            await _signOutManager.SetSignOutState();
            _navigation.NavigateTo("authentication/logout");
        }

        #endregion

    }
}
