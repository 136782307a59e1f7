/*
 * Renders the top navigation bar: a toggler that forwards clicks to the parent's sidebar callback,
 * a brand label, a collapsible menu, and a user dropdown with a profile link and a log-off item.
 * Each time parameters are set, the cached user record is read again, and the dropdown toggle
 * shows the user's name once that record is present. Log-off clears the cached record, records
 * sign-out state and redirects to the logout route, in the same order as the main layout.
 */
using BlazorStrap;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Logging;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Blazored.FluentValidation;
using FluentValidation;

namespace Flex.Client.Components.Layout
{
    [Authorize]
    public class Navbar : ComponentBase
    {
        //Default Actions

        [Parameter] public EventCallback<MouseEventArgs> OnSidebarToggleClick { get; set; }

        /// <summary>
        /// Taken from the first "email" entry of userInfo, or null when the record or the entry is
        /// missing.
        /// </summary>
        private string email;
        /// <summary>
        /// Filled in OnParametersSetAsync; it stays null until the storage read completes, which
        /// leaves the dropdown toggle empty.
        /// </summary>
        private UserInfo userInfo;

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BSNavbar>(0);
            builder.AddAttribute(1, "IsExpand", true);
            builder.AddAttribute(2, "IsDark", true);
            builder.AddAttribute(3, "Color", Color.Secondary);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(navbar =>
            {
                navbar.OpenComponent<BSNavbarToggler>(5);
                // The parent's EventCallback is passed straight through, so MainLayout, not this
                // component, handles the click.
                navbar.AddAttribute(6, "Clicked", OnSidebarToggleClick);
                navbar.CloseComponent();
                navbar.AddMarkupContent(7, "\r\n\r\n\t");
                navbar.OpenComponent<BSNavbarBrand>(8);
                navbar.AddAttribute(9, "Class", "text-white");
                navbar.AddAttribute(10, "ChildContent", (RenderFragment)(brand => brand.AddContent(11, "FusionX")));
                navbar.CloseComponent();
                navbar.AddMarkupContent(12, "\r\n\r\n\t");
                // A second toggler that targets the collapse below through data-target
                // "#navbarToggler", which matches the id set on the BSCollapse.
                navbar.OpenComponent<BSNavbarToggler>(13);
                navbar.AddAttribute(14, "data-toggle", "collapse");
                navbar.AddAttribute(15, "data-target", "#navbarToggler");
                navbar.AddAttribute(16, "aria-controls", "navbarToggler");
                navbar.AddAttribute(17, "aria-expanded", "false");
                navbar.CloseComponent();
                navbar.AddMarkupContent(18, "\r\n\r\n\t");
                navbar.OpenComponent<BSCollapse>(19);
                navbar.AddAttribute(20, "IsNavbar", true);
                navbar.AddAttribute(21, "id", "navbarToggler");
                navbar.AddAttribute(22, "ChildContent", (RenderFragment)(collapse =>
                {
                    collapse.OpenComponent<BSNav>(23);
                    collapse.AddAttribute(24, "IsList", true);
                    collapse.AddAttribute(25, "Class", "ml-auto");
                    collapse.AddAttribute(26, "IsNavbar", true);
                    collapse.AddAttribute(27, "ChildContent", (RenderFragment)(nav =>
                    {
                        nav.OpenComponent<BSNavItem>(28);
                        nav.AddAttribute(29, "IsDropdown", true);
                        nav.AddAttribute(30, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<BSDropdownToggle>(31);
                            item.AddAttribute(32, "Color", Color.Secondary);
                            item.AddAttribute(33, "IsLink", true);
                            item.AddAttribute(34, "ChildContent", (RenderFragment)(toggle =>
                            {
                                // Guards the first render, which runs before the awaited read in
                                // OnParametersSetAsync assigns userInfo.
                                if (userInfo != null)
                                {
                                    toggle.OpenElement(35, "span");
                                    toggle.AddAttribute(36, "class", "mr-1");
                                    toggle.AddContent(37, userInfo.Name);
                                    toggle.CloseElement();
                                }
                            }));
                            item.CloseComponent();
                            item.AddMarkupContent(38, "\r\n\t\t\t\t");
                            item.OpenComponent<BSDropdownMenu>(39);
                            // Aligns the menu to the right; the high z-index keeps it stacked
                            // above page content.
                            item.AddAttribute(40, "Right", true);
                            item.AddAttribute(41, "style", "z-index: 2000");
                            item.AddAttribute(42, "ChildContent", (RenderFragment)(menu =>
                            {
                                menu.OpenComponent<BSDropdownItem>(43);
                                menu.AddAttribute(44, "Href", "/operator");
                                menu.AddAttribute(45, "ChildContent", (RenderFragment)(link => link.AddContent(46, "Profile")));
                                menu.CloseComponent();
                                menu.AddMarkupContent(47, "\r\n\t\t\t\t\t");
                                menu.OpenComponent<BSDropdownItem>(48);
                                menu.AddAttribute(49, "IsDivider", true);
                                menu.CloseComponent();
                                menu.AddMarkupContent(50, "\r\n\t\t\t\t\t");
                                menu.OpenComponent<BSDropdownItem>(51);
                                // Log Off runs this component's own BeginSignOut.
                                menu.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BeginSignOut));
                                menu.AddAttribute(53, "ChildContent", (RenderFragment)(link => link.AddContent(54, "Log Off")));
                                menu.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        nav.CloseComponent();
                    }));
                    collapse.CloseComponent();
                }));
                navbar.CloseComponent();
            }));
            builder.CloseComponent();
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Runs on first load and again whenever the parent passes new parameters, so the user
        /// record is read from storage each time rather than once.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            userInfo = await _storage.Retrieve<UserInfo>(false,null);
            // Each ?. step short-circuits to null, so a missing record, a missing "email" entry or
            // an empty sequence all give a null email.
            email = userInfo?["email"]?.FirstOrDefault()?.Value;
        }

        #endregion 
        #region Log Off

        [Inject] private ILogger<Navbar> _logger { get; set; }
        [Inject] private Microsoft.AspNetCore.Components.WebAssembly.Authentication.SignOutSessionStateManager _signOutManager { get; set; }
        [Inject] private NavigationManager _navigation { get; set; }
        [Inject] private IStorageCaching _storage { get; set; }

        private SearchModel searchModel = new SearchModel();

        

        /// <summary>
        /// Same steps as MainLayout's sign-out: a storage failure is only logged, so sign-out state
        /// is still set and navigation still happens.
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

            // Sign-out state is set first because the logout route checks for it before signing
            // the user out.
            await _signOutManager.SetSignOutState();
            _navigation.NavigateTo("authentication/logout");
        }
        #endregion
        public class SearchModel
        {
            public string SearchCriteria { get; set; }
        }
    }
}
