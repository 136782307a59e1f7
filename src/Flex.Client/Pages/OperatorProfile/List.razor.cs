/*
 * Shows the operator profile list page and loads the cached user once during initialisation, after
 * the base component's own initialisation.
 */
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Net.Http;
using System.Threading.Tasks;

namespace Flex.Client.Pages.OperatorProfile
{
    [Route("/operator")]

    [Authorize]
    [Layout(typeof(Components.Layout.MainLayout))]
    public partial class List : LoadableComponent
    {
        /// <summary>
        /// Null until OnInitializedAsync has retrieved it from storage.
        /// </summary>
        private UserInfo _userInfo;

        [Inject]
        private IStorageCaching _storage { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _userInfo = await _storage.Retrieve<UserInfo>();
        }
    }
}
