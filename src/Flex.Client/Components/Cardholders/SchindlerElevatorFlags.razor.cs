/*
 * Shows a modal dialog in which the elevator master group assigned to one card is viewed and
 * changed for each Schindler system. Show loads the systems and master groups from the storage
 * cache and the card's current profiles from the credential API, then fills in a default profile
 * for any system the card lacks. Choosing a system selects its master group, and choosing a master
 * group edits the in-memory profile list. Save only marks the edits as pending and closes the
 * dialog. SaveChanges later sends the whole profile list back, and does so only when Save was
 * pressed since the last load, cancel or successful save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BlazorStrap;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Hardware.Schindler;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Cardholders
{
    /// <summary>
    /// Rendering requires an authorized user; LoadableComponent supplies LoadState and the
    /// LoadStateProvider that the loading indicator is bound to.
    /// </summary>
    [Authorize]
    public class SchindlerElevatorFlags : LoadableComponent
    {
        /// <summary>
        /// Builds a large, centred modal with a system picker, a master group picker filtered to
        /// the chosen system, and Save and Cancel buttons, and stores the modal instance in _modal.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<BlazorStrap.BSModal>(0);
            __builder.AddAttribute(1, "IsCentered", true);
            __builder.AddAttribute(2, "Size", Size.Large);
            // Pressing Escape does not close the dialog, so it closes only through the header,
            // Save or Cancel, and each of these runs known flag handling.
            __builder.AddAttribute(3, "IgnoreEscape", true);
            __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Flex.Client.Components.Framework.Loading>(5);
                __builder2.AddAttribute(6, "LoadStateProvider", LoadStateProvider);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(7, "\r\n    ");
                __builder2.OpenComponent<BlazorStrap.BSModalHeader>(8);
                // Closing from the header only hides the modal and leaves both change flags as
                // they are, so edits that Save already marked stay pending.
                __builder2.AddAttribute(9, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                    () => _modal.Hide()
                ));
                __builder2.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(11, "Schindler Elevator Flags For Card: ");
                    __builder3.AddContent(12, 
                                                 Data.CardNumber
                    );
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(13, "\r\n    ");
                __builder2.OpenComponent<BlazorStrap.BSModalBody>(14);
                __builder2.AddAttribute(15, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<BlazorStrap.BSRow>(16);
                    __builder3.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<BlazorStrap.BSCol>(18);
                        __builder4.AddAttribute(19, "XS", "12");
                        __builder4.AddAttribute(20, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenElement(21, "div");
                            __builder5.AddAttribute(22, "class", "mb-3");
                            __builder5.OpenComponent<BlazorStrap.BSLabel>(23);
                            __builder5.AddAttribute(24, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddContent(25, "Schindler System: ");
                            }
                            ));
                            __builder5.CloseComponent();
                            // The picker is left out while the settings list is null or empty,
                            // which is the case before the first Show has finished loading.
                            if (_schindlerSettings?.Any() == true)
                            {
                                __builder5.OpenComponent<DxComboBox<SchindlerSetting, SchindlerSetting>>(26);
                                __builder5.AddAttribute(27, "Data", _schindlerSettings);
                                __builder5.AddAttribute(28, "NullText", "Select a schindler system ...");
                                __builder5.AddAttribute(29, "TextFieldName", "Name");
                                __builder5.AddAttribute(30, "Value", _currentSchindlerSetting);
                                // The system picker's value is driven only by
                                // _currentSchindlerSetting, so a selection shows up only after the
                                // handler has stored it.
                                __builder5.AddAttribute(31, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Flex.Client.DataObjects.Hardware.Schindler.SchindlerSetting>(this, (setting) => SelectedSchindlerSettingChanged(setting)));
                                __builder5.AddAttribute(32, "CssClass", "w-100");
                                __builder5.CloseComponent();
                            }
                            __builder5.CloseElement();
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(33, "\r\n        ");
                    __builder3.OpenComponent<BlazorStrap.BSRow>(34);
                    __builder3.AddAttribute(35, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<BlazorStrap.BSCol>(36);
                        __builder4.AddAttribute(37, "XS", "12");
                        __builder4.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenElement(39, "div");
                            __builder5.AddAttribute(40, "class", "card border-primary mb-3");
                            __builder5.AddMarkupContent(41, "<div class=\"card-header text-center\"><h4 class=\"card-title\">Master Group</h4></div>");
                            // The master group card body needs a chosen system, because its list
                            // is filtered by that system's interface id.
                            if (_masterGroups?.Any() == true && _currentSchindlerSetting != null)
                            {
                                __builder5.OpenElement(42, "div");
                                __builder5.AddAttribute(43, "class", "card-body");
                                __builder5.OpenComponent<DxComboBox<SchindlerMasterGroup, SchindlerMasterGroup>>(44);
                                // Only groups of the current system are offered. The list includes
                                // the "None" entry (Id 0) that Show adds when its interface id
                                // matches.
                                __builder5.AddAttribute(45, "Data", _masterGroups.Where(m => m.InterfaceId == _currentSchindlerSetting.InterfaceId));
                                __builder5.AddAttribute(46, "NullText", "Select a master group ...");
                                __builder5.AddAttribute(47, "TextFieldName", "Description");
                                __builder5.AddAttribute(48, "Value", _currentSchindlerMasterGroup);
                                __builder5.AddAttribute(49, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Flex.Client.DataObjects.Hardware.Schindler.SchindlerMasterGroup>(this, (masterGroup) => SelectedSchindlerMasterGroupChanged(masterGroup)));
                                __builder5.CloseComponent();
                                __builder5.CloseElement();
                            }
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
                __builder2.AddMarkupContent(50, "\r\n    ");
                __builder2.OpenComponent<BlazorStrap.BSModalFooter>(51);
                __builder2.AddAttribute(52, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<BlazorStrap.BSButton>(53);
                    __builder3.AddAttribute(54, "Color", Color.Success);
                    __builder3.AddAttribute(55, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                                     () => Save()
                    ));
                    __builder3.AddAttribute(56, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(57, "Save");
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(58, "\r\n        ");
                    __builder3.OpenComponent<BlazorStrap.BSButton>(59);
                    __builder3.AddAttribute(60, "Color", Color.Secondary);
                    // Cancel clears both flags, so the next Show reloads the profiles from the
                    // server and discards the edits.
                    __builder3.AddAttribute(61, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => {
                        _modal.Hide();
                        CancelEdit();
                    }
                    )));
                    __builder3.AddAttribute(62, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(63, "Cancel");
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            // Show and Save need this captured reference, so Show only works after the component
            // has rendered once.
            __builder.AddComponentReferenceCapture(64, (__value) => {
                _modal = (BlazorStrap.BSModal)__value;
            }
            );
            __builder.CloseComponent();
        }

        /// <summary>
        /// Set by Save and cleared by CancelEdit or a successful SaveChanges. While it is true,
        /// Show keeps the edited state and skips reloading, and SaveChanges sends the list.
        /// </summary>
        private bool _hasSchindlerChanges = false;
        private bool _hasMasterGroupChangesFromUser = false;

        private BSModal _modal;

        /// <summary>
        /// The card whose profiles are edited; its CardNumber is shown in the header, and its
        /// UniqueKey forms both API URLs.
        /// </summary>
        [Parameter]
        public Credential Data { get; set; }

        /// <summary>
        /// Persists nothing itself. It marks the in-memory profiles as pending for SaveChanges and
        /// closes the dialog, leaving the edits in place for the next Show.
        /// </summary>
        private void Save()
        {
            _hasSchindlerChanges = true;
            _modal.Hide();
        }

        /// <summary>
        /// Master groups of every system, sorted by description, with the added "None" entries at
        /// the front.
        /// </summary>
        private IEnumerable<SchindlerMasterGroup>? _masterGroups;
        private IEnumerable<SchindlerSetting> _schindlerSettings;
        private SchindlerMasterGroup _currentSchindlerMasterGroup;
        private SchindlerSetting _currentSchindlerSetting;
        /// <summary>
        /// One profile per interface id once Show finishes. Both pickers edit these objects in
        /// place, and SaveChanges sends the list as it stands.
        /// </summary>
        private List<SchindlerCredentialProfile> _currentProfiles;

        /// <summary>
        /// Applies a picked master group to the profile of the group's own interface. If that
        /// system has no profile yet, one is added.
        /// </summary>
        private void SelectedSchindlerMasterGroupChanged(SchindlerMasterGroup value)
        {
            _currentSchindlerMasterGroup = value;

            // When _currentProfiles is null, the lookup and the Add below do nothing, so only the
            // displayed value changes.
            var profile = _currentProfiles?.FirstOrDefault(p => p.InterfaceId == value.InterfaceId);
            if (profile == null)
            {
                Logger.LogInformation("Adding Profile");

                _currentProfiles?.Add(new SchindlerCredentialProfile()
                {
                    InterfaceId = value.InterfaceId,
                    MasterGroup = value.Id,
                    LastMasterGroup = 0
                });
            }
            else
            {
                Logger.LogInformation("Profile found, changing master group");
                // Only the first change records the old group, so repeated picks keep the group
                // the profile started with. For example, with MasterGroup 4 and LastMasterGroup
                // null, picking 7 and then 9 leaves LastMasterGroup 4 and MasterGroup 9. Profiles
                // created here or in Show start with 0, not null.
                if (!profile.LastMasterGroup.HasValue)
                {
                    profile.LastMasterGroup = profile.MasterGroup;
                }
                profile.MasterGroup = value.Id;
            }

            _hasMasterGroupChangesFromUser = true;
        }

        /// <summary>
        /// A null selection is ignored, which keeps the previous system and master group and also
        /// guards the empty-list call at the end of Show.
        /// </summary>
        private void SelectedSchindlerSettingChanged(SchindlerSetting value)
        {
            if (value == null)
            {
                return;
            }
            _currentSchindlerSetting = value;

            SetMasterGroup(value);
        }

        /// <summary>
        /// Sets the displayed master group from the card's profile for this system, and falls back
        /// to the system's default group when no profile exists.
        /// </summary>
        private void SetMasterGroup(SchindlerSetting value)
        {
            if (value == null)
            {
                return;
            }

            var cardProfile = _currentProfiles.FirstOrDefault(
                p => p.InterfaceId == value.InterfaceId);

            if (cardProfile == null)
            {
                Logger.LogInformation($"Unable to find card profile for system [{value.Name}]");

                // The result is null when the default group is not in the list, and then the
                // picker shows its null text.
                _currentSchindlerMasterGroup = _masterGroups.FirstOrDefault(
                    p => p.InterfaceId == value.InterfaceId && p.Id == value.DefaultMasterGroup);
                return;
            }

            // Matches on both interface id and group id, because group ids can repeat across
            // systems (every "None" entry has Id 0).
            _currentSchindlerMasterGroup = _masterGroups.FirstOrDefault(
                p => p.InterfaceId == cardProfile.InterfaceId && p.Id == cardProfile.MasterGroup);
        }

        /// <summary>
        /// Opens the dialog first so the loading indicator is visible while data loads. Needs Data
        /// to be set, because its UniqueKey forms the request URL.
        /// </summary>
        public async Task Show()
        {
            _modal.Show();
            // Pending saved edits are kept: no reload happens, so the pickers show what was chosen
            // before.
            if (_hasSchindlerChanges)
            {
                return;
            }

            LoadState.LoadingStarted();
            var settings = await Storage.Retrieve<SchindlerSetting[]>();
            // Sorting by name makes the first system by name the one selected at the end of Show.
            _schindlerSettings = settings.OrderBy(p => p.Name).ToArray();

            var masterGroups = await Storage.Retrieve<SchindlerMasterGroup[]>();
            var masterGroupList = masterGroups.OrderBy(p => p.Description).ToList();

            foreach (var setting in _schindlerSettings)
            {
                // The check looks for a "None" group with interface id 0, but the inserted entry
                // takes the current setting's interface id. For example, with settings whose
                // interface ids are 3 and then 0, the first pass adds "None" for 3, and the second
                // pass, still finding none with id 0, adds one for 0 and then stops adding.
                if (!masterGroupList.Any(p => p.InterfaceId == 0 && p.Description == "None"))
                {
                    masterGroupList.Insert(0, new SchindlerMasterGroup()
                    {
                        Description = "None",
                        InterfaceId = setting.InterfaceId,
                        Id = 0,
                        LastUpdated = DateTime.Now,
                        Created = DateTime.Now
                    });
                }
            }

            // The list is assigned before any profile is checked, because the default-group test
            // below and SetMasterGroup both read it.
            _masterGroups = masterGroupList.ToArray();
            
            // Fetches the card's existing profiles through the JSend helper. Both the GET here and
            // the PUT in SaveChanges use the same URL.
            var response = await _httpClient.GetJsendAsync($"/api/v2/credential/{Data.UniqueKey}/schindler");
            if (response.IsSuccess())
            {
                _currentProfiles = response.Deserialize<List<SchindlerCredentialProfile>>();
            }
            else
            {
                // When loading fails, the error is shown, the loading state is ended and the
                // dialog is closed. The pickers keep the settings loaded above.
                _mixins.DisplayError(response);
                LoadState.LoadingFinished();
                _modal.Hide();
                return;
            }

            // Every system without a profile for this card gets one, so that SetMasterGroup and
            // SaveChanges cover each system.
            foreach (var setting in _schindlerSettings)
            {
                if (_currentProfiles.FirstOrDefault(p => p.InterfaceId == setting.InterfaceId) == null)
                {
                    // If the system's default group is missing from the list, the profile gets
                    // group 0, which matches a "None" entry when one exists for that interface.
                    // Otherwise it gets the default. For example, with DefaultMasterGroup 5 and
                    // group 5 listed for that interface, MasterGroup becomes 5.
                    if (!_masterGroups.Any(p => p.InterfaceId == setting.InterfaceId && p.Id == setting.DefaultMasterGroup))
                    {
                        Logger.LogInformation($"System has a default master group [{setting.DefaultMasterGroup}] but the master group can not be found.");
                        _currentProfiles.Add(new SchindlerCredentialProfile()
                        {
                            InterfaceId = setting.InterfaceId,
                            MasterGroup = 0,
                            LastMasterGroup = 0
                        });
                    }
                    else
                    {
                        Logger.LogInformation($"Adding default master group [{setting.DefaultMasterGroup}] to system [{setting.InterfaceId}: {setting.Name}]");
                        _currentProfiles.Add(new SchindlerCredentialProfile()
                        {
                            InterfaceId = setting.InterfaceId,
                            MasterGroup = setting.DefaultMasterGroup,
                            LastMasterGroup = 0
                        });
                    }

                    // Filled-in defaults are counted as changes just like user picks, although
                    // only _hasSchindlerChanges controls whether SaveChanges sends anything.
                    _hasMasterGroupChangesFromUser = true;
                }
                else
                {
                    Logger.LogInformation($"Master group [{setting.DefaultMasterGroup}] already assigned to system [{setting.InterfaceId}: {setting.Name}]");
                }
            }

            // Selects the first system by name and its master group. An empty list passes null,
            // which the handler ignores.
            SelectedSchindlerSettingChanged(_schindlerSettings?.FirstOrDefault());
            LoadState.LoadingFinished();
        }

        /// <summary>
        /// Drops the pending flags so that the next Show reloads from the server. The in-memory
        /// profiles themselves are left unchanged until then.
        /// </summary>
        public void CancelEdit()
        {
            _hasSchindlerChanges = false;
            _hasMasterGroupChangesFromUser = false;
        }

        /// <summary>
        /// Does nothing unless Save was pressed since the last load, cancel or successful save.
        /// That way, simply opening and closing the dialog never writes profiles.
        /// </summary>
        public async Task SaveChanges()
        {
            if (_hasSchindlerChanges == false)
            {
                return;
            }

            LoadState.LoadingStarted();
            
            // Sends the full profile list, including defaults that Show filled in for systems the
            // card had no profile for.
            var response = await _httpClient.PutJSendAsync($"/api/v2/credential/{Data.UniqueKey}/schindler", _currentProfiles);
            if (response.IsSuccess())
            {
                _hasSchindlerChanges = false;
                _hasMasterGroupChangesFromUser = false;
            }
            else
            {
                // On failure both flags stay set, so a later SaveChanges call sends the same list
                // again, and Show keeps the edits instead of reloading.
                _mixins.DisplayError(response);
            }
            LoadState.LoadingFinished();
        }

        /// <summary>
        /// Cache that supplies the Schindler settings and master group arrays read by Show.
        /// </summary>
        [Inject]
        private IStorageCaching Storage { get; set; }

        [Inject]
        private IAlertMixins _mixins { get; set; }

        [Inject]
        private ILogger<SchindlerElevatorFlags> Logger { get; set; }

        [Inject]
        private HttpClient _httpClient { get; set; }
    }
}
