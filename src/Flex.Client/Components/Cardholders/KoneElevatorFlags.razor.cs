/*
 * Shows a modal for editing a credential's elevator call profile, loading the data when the modal
 * opens and writing it back on request. Show fetches the call types and the credential's profile,
 * each only while it is not yet held, and starts change tracking on the profile. CancelEdit
 * reverts tracked edits. SaveChanges sends the profile with PUT only when it has changes and
 * accepts them on success. Show must run first, since both other methods do nothing without a
 * loaded profile.
 */
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.ChangeTracking;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Hardware.Kone;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Flex.Client.Components.Framework;

namespace Flex.Client.Components.Cardholders
{
    [Authorize]
    public partial class KoneElevatorFlags
    {

        #region Class Members
        private BSModal _modal;
        private IEnumerable<CallType> _callTypes = Array.Empty<CallType>();
        /// <summary>
        /// Loaded by Show and kept for the component's lifetime; later Show calls reuse it rather
        /// than fetching again.
        /// </summary>
        private CredentialProfile _currentProfile;

        #endregion

        #region Public Properties

        [Parameter]
        public Credential Data { get; set; }

        #endregion

        #region Dependency Properties
        /// <summary>
        /// Provides information about Storage to the object.
        /// </summary>
        [Inject]
        private IStorageCaching Storage { get; set; }

        /// <summary>
        /// Provides information about the Mixins to the object.
        /// </summary>
        [Inject]
        private IAlertMixins Mixins { get; set; }

        [Inject]
        private ILogger<KoneElevatorFlags> Logger { get; set; }

        /// <summary>
        /// Provides HTTP Services to the component.
        /// </summary>
        [Inject]
        private HttpClient HttpClient { get; set; }
        #endregion

        #region Class Implementation
        /// <summary>
        /// Only hides the modal; it does not call SaveChanges.
        /// </summary>
        private void Save()
        {
            _modal.Hide();
        }

        public async Task Show()
        {
            // The modal opens before the requests start, so it is visible while the data loads.
            _modal.Show();
            LoadState.LoadingStarted();

            // A failed request leaves the list empty, so the next Show tries again.
            if (_callTypes is null || !_callTypes.Any())
            {
                JSendResponse response = await HttpClient.GetJsendAsync($"api/v2/hardware/kone/calltypes");
                if (response.IsSuccess())
                {
                    _callTypes = response.Deserialize<CallType[]>();
                }
            }
            if (_currentProfile is null)
            {
                JSendResponse response = await HttpClient.GetJsendAsync($"/api/v2/credential/{Data.UniqueKey}/kone");

                if (response.IsSuccess())
                {
                    _currentProfile = response.Deserialize<CredentialProfile>();
                    // Starts tracking from the loaded values, which gives SaveChanges its
                    // unchanged check and CancelEdit a state to return to.
                    _currentProfile.BeginEdit();
                }
                
            }

            LoadState.LoadingFinished();
        }

        public void CancelEdit()
        {
            _currentProfile?.CancelEdit();
        }

        public async Task SaveChanges()
        {
            
            // With no loaded profile or no edits, it returns before any loading state or request.
            if (_currentProfile is null || _currentProfile.EditState is EditState.UnChanged)
                return;

            LoadState.LoadingStarted();
            JSendResponse response = await HttpClient.PutJSendAsync($"/api/v2/credential/{Data.UniqueKey}/kone", _currentProfile);

            if(response.IsSuccess())
            {
                // Makes the saved values the tracked baseline; on failure the edits stay pending
                // and the error is shown instead.
                _currentProfile.AcceptChanges();
            }
            else
            {
                Mixins.DisplayError(response);
            }

            LoadState.LoadingFinished();
        }
        #endregion
    }
}
