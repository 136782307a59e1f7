/*
 * Shows companies ten per page. On initialization it loads the stored user info, then fetches the
 * first page from the companies API. Each change of the zero-based page index fetches the matching
 * page again. A fetch marks the shared load state as started, replaces the list and page count
 * only on success, and marks it finished either way; a separate handler opens the add-company
 * modal.
 */
using Flex.Client.Components.Cardholders;
using Flex.Client.Components.Shared;
using Flex.Client.Extensions;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Flex.Client.Services;

namespace Flex.Client.Pages.CardHolders
{
    public partial class Companies : Components.Framework.LoadableComponent
    {
        [Inject] private ILogger<Companies> Logger { get; set; }
        [Inject] private IAlertMixins Mixins { get; set; }
        [Inject] private IStorageCaching Storage { get; set; }
        [Inject] private HttpClient HttpClient { get; set; }

        private bool _cardView = true;
        /// <summary>
        /// One-based, so the first request asks for page 1.
        /// </summary>
        private int _activePageIndex = 1;

         private UserInfo _userInfo;
        private AddCardholderCompany _addCardholderCompanyModal;

        private List<DataObjects.CardholderDetails.Company> _companyList;
        private int _totalNumberOfPages;
        /// <summary>
        /// Zero-based view over the one-based _activePageIndex; setting 2 stores 3 and starts a
        /// fetch of page 3 without awaiting it.
        /// </summary>
        private int ActivePageIndex
        {
            get => _activePageIndex - 1;
            set
            {
                _activePageIndex = value + 1;
                ExecuteSearch();
            }
        }

        private async Task ExecuteSearch()
        {
            LoadState.LoadingStarted();
            
            var jsendResponse = await HttpClient.GetPagedJsendAsync("/api/v2/companies", ActivePageIndex + 1, 10);
            if (jsendResponse.IsSuccess())
            {
                // On failure the previous list and page count stay in place.
                _totalNumberOfPages = jsendResponse.TotalNumberOfPages;
                _companyList = jsendResponse.Deserialize<List<DataObjects.CardholderDetails.Company>>();
                await InvokeAsync(StateHasChanged);
            }

            LoadState.LoadingFinished();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _userInfo =  await Storage.Retrieve<UserInfo>();
            await ExecuteSearch();
        }

        private Task OnAddCardholderCompany()
        {
            return _addCardholderCompanyModal.Show();
        }
    }
}
