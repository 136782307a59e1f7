/*
 * Modal editor that changes a cardholder's tenant. Show copies the current tenant id into the
 * selection and opens the modal. Save writes the selection into the shared Details, sends it to
 * the server and, on success, replaces the cardholder with the server's copy and informs the
 * parent.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Flex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Threading.Tasks;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Components.Framework;
using BSModal = BlazorStrap.BSModal;

namespace Flex.Client.Components.Cardholders
{
    [Authorize]
    public partial class SelectTenant : LoadableComponent
    {
        [Parameter] public DetailResult Details { get; set; }
        [Parameter] public EventCallback<DetailResult> DataChanged { get; set; }
        [Parameter] public Tenant[] Tenants { get; set; }

        [Inject] private IStorageCaching Storage { get; set; }
        [Inject] private IAlertMixins Mixins { get; set; }
        [Inject] private ILogger<EditDraravanEntries> Logger { get; set; }
        [Inject] private HttpClient HttpClient { get; set; }
        private BSModal Modal;


        /// <summary>
        /// Holds the selection being edited, and is set from the cardholder each time Show runs.
        /// </summary>
        private int? TenantId;

        private async Task Save()
        {
            LoadState.LoadingStarted();

            // The id is written into the parent's Details object before the request is sent.
            Details.Cardholder.TenantId = TenantId;

            var response = await HttpClient.PutJSendAsync($"/api/v2/cardholder/{Details.Cardholder.UniqueKey}", Details.Cardholder);

            // On failure the modal stays open and this code shows no message.
            if (response.IsSuccess())
            {

                Details.Cardholder = response.Deserialize<Cardholder>();
                await DataChanged.InvokeAsync(Details);
                // The parent is informed before the modal closes.
                Modal.Hide();
                Mixins.DisplayToast("Tenant changed successfully", null, SweetAlertIcon.Success);

            }
            // Runs whether or not the request succeeded, but not if the call throws.
            LoadState.LoadingFinished();
        }


        public Task Show()
        {
            TenantId = Details.Cardholder.TenantId;
            Modal.Show();
            
            return Task.CompletedTask;
        }

    }
}
