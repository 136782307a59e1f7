/*
 * Lets a user add or remove one value in a category's list of entries through a modal, while
 * keeping a local copy, the storage cache and the parent component in step. A parent calls Show
 * with the current entries and a mode flag. The modal's save then runs Add or Delete against the
 * UI/DraravanEntry endpoint and closes the modal. On success, each path updates the local list,
 * stores it under the element type given to Show, and raises DataChanged with the new list. Show
 * must run before Save, because it sets the list, the storage type and the mode.
 */
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Cardholders
{
    [Authorize]
    public partial class EditDraravanEntries
    {

        #region Class Members
        /// <summary>
        /// Working copy of the entries that Show builds; Add and Delete change it, then store and
        /// publish the whole list.
        /// </summary>
        private ICollection<DraravanEntry> _entries;
        private DraravanEntry _selectedEntry;
        private BSModal _modal;
        private string _value;
        private bool _inserting;
        /// <summary>
        /// The element type passed to Show, used as the storage key so the list is stored back
        /// under the same type it came from.
        /// </summary>
        private Type _entityType;
        #endregion

        #region Public Properties
        [Parameter]
        public DraravanEntryCategory Category { get; set; }

        /// <summary>
        /// EventArgs here resolves to the nested class below, so listeners receive the category and
        /// the updated list rather than a framework event object.
        /// </summary>
        [Parameter]
        public EventCallback<EventArgs> DataChanged { get; set; }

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
        private ILogger<EditDraravanEntries> Logger { get; set; }

        /// <summary>
        /// Provides HTTP Services to the component.
        /// </summary>
        [Inject]
        private HttpClient HttpClient { get; set; }
        #endregion

        #region Class Implementation
        private async Task Add()
        {

            LoadState.LoadingStarted();

            // Sends the typed value together with the bound category; on success the response body
            // is the created entry, which is appended as returned.
            JSendResponse response = await HttpClient.PostJSendAsync("UI/DraravanEntry", new
            {
                Value = _value,
                Category
            });

            if (response.IsSuccess())
            {

                DraravanEntry data = response.Deserialize<DraravanEntry>();
                _entries.Add(data);

                await Storage.Store(_entityType, _entries);
                await DataChanged.InvokeAsync(new EventArgs { Category = Category, Values = _entries, Value = _value });

                Mixins.DisplayToast($"{Category}, '{_value}' was added successfully.");
            }
            else
            {
                // The server's message is appended to the warning, and the local list, cache and
                // parent are left unchanged.
                Mixins.DisplayToast("Oops...", "Something went wrong!\r\n " + response.Message,
                    SweetAlertIcon.Warning);
            }
            LoadState.LoadingFinished();
        }
        private async Task Delete()
        {
            LoadState.LoadingStarted();

            JSendResponse response =
                await HttpClient.DeleteJSendAsync("UI/DraravanEntry", new { _selectedEntry.Value, Category});

            if (response.IsSuccess())
            {
                _entries.Remove(_selectedEntry);
                await Storage.Store(_entityType, _entries);
                await DataChanged.InvokeAsync(new EventArgs { Category = Category, Values = _entries });
                Mixins.DisplayToast($"{Category}, '{_selectedEntry.Value}' was removed successfully.");
            }
            else if(response.HasFailed() && response.Message.Contains("Unable to locate dnaentries record"))
            {
                // The server reported a failure whose message contains this text, yet the entry is
                // still dropped locally, stored and published; unlike the success path, no toast
                // is shown.
                _entries.Remove(_selectedEntry);
                await Storage.Store(_entityType, _entries);
                await DataChanged.InvokeAsync(new EventArgs { Category = Category, Values = _entries });
            }
            else
            {
                Mixins.DisplayError(response);
            }
            LoadState.LoadingFinished();
        }

        /// <summary>
        /// Waits for Add or Delete to finish and then hides the modal whether or not the request
        /// succeeded, since each path has already shown its own message.
        /// </summary>
        private async Task Save()
        {
            if(_inserting)
                await Add();
            else
                await Delete();
            _modal.Hide();
        }

        public void Show<T>(IEnumerable<T> entries, bool adding = true) where T : DraravanEntry
        {
            
            _entityType = typeof(T);

            //NOTE: We have to use a copy of the enumerable passed in to get around hard reference storage
            _entries = entries.OfType<DraravanEntry>().ToList();
            // Clears the input and the selection left from any earlier use, so each opening starts
            // empty.
            _value = null;
            _selectedEntry = null;
            _inserting = adding;
            _modal.Show();
        }
        public class EventArgs
        {
            public DraravanEntryCategory Category { get; set; }

            public IEnumerable<DraravanEntry> Values { get; set; }

            /// <summary>
            /// Set only by Add; Delete leaves it null.
            /// </summary>
            public string Value { get; set; }

        }
        #endregion
    }
}
