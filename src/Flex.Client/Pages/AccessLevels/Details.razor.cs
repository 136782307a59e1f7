/*
 * Renders the detail page of one access level group at /accesslevels/{Id}, building the whole UI
 * in code through BuildRenderTree and a chain of Render methods, and lets a user with the right
 * permissions edit or delete the group. OnInitializedAsync fills the fields that every render
 * reads: license, user rights, time schedule sets, the group itself and the floor group lists.
 * EnableEditMode fetches the assignable items once, resets their assignment state from the group's
 * stored items and starts change tracking on the group and the items, which the editor then binds
 * to. Save sends the group update, then added, changed and removed item assignments, and reloads
 * the group, while CancelEditMode rolls the tracked objects back. Search text, the special and
 * controller filters, page size and page index are plain fields that feed the same filter pipeline
 * for the pagers and the available-items table.
 */
#pragma warning disable CS0618 // Type or member is obsolete
namespace Flex.Client.Pages.AccessLevels
{
    using Blazored.FluentValidation;
    using BlazorStrap;
    using Components.AccessLevels;
    using Components.Framework;
    using Components.Layout;
    using Components.ProgressIndicator;
    using Components.Shared;
    using CurrieTechnologies.Razor.SweetAlert2;
    using DataObjects.Hardware;
    using DataObjects.Hardware.Enumerations;
    using DataObjects.Hardware.Kone;
    using DataObjects.Hardware.Mercury;
    using DataObjects.Hardware.ThyssenKrupp;
    using DataObjects.Privileges;
    using DataObjects.Responses;
    using DevExpress.Blazor;
    using Flex.ChangeTracking;
    using Flex.Common.License;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Services.Abstractions;
    using Shared.DataObjects;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides a framework for implementing the Flex Client's end user interface for Access Level Group details.
    /// </summary>
    /// <seealso cref="LoadableComponent" />
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/accesslevels/{Id}")]
    public class Details
        : LoadableComponent
    {
        /// <summary>
        /// The time schedule sets
        /// </summary>
        private Dictionary<Guid, TimeScheduleSet> _timeSchedules = new();

        /// <summary>
        /// Gets or sets the identifier of the access level group.
        /// </summary>
        /// <value>The identifier.</value>
        [Parameter]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the license provider.
        /// </summary>
        /// <value>The license provider.</value>
        [Inject]
        private ILicenseProvider LicenseProvider { get; set; }

        /// <summary>
        /// Gets or sets the storage.
        /// </summary>
        /// <value>The storage.</value>
        [Inject]
        private IStorageCaching Storage { get; set; }

        /// <summary>
        /// Gets or sets the navigation manager.
        /// </summary>
        /// <value>The navigation manager.</value>
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Gets or sets the ProgressIndicator service.
        /// </summary>
        /// <value>The ProgressIndicator service.</value>
        [Inject]
        private Components.ProgressIndicator.IIndicatorService IndicatorService { get; set; }

        /// <summary>
        /// Gets or sets the mixins.
        /// </summary>
        /// <value>The mixins.</value>
        [Inject]
        private IAlertMixins Mixins { get; set; }

        /// <summary>
        /// Gets or sets the HTTP client.
        /// </summary>
        /// <value>The HTTP client.</value>
        [Inject]
        private HttpClient HttpClient { get; set; }
        /// <summary>
        /// The floor groups mercury
        /// </summary>
        private IEnumerable<DataObjects.Hardware.Mercury.FloorGroup> _floorGroupsMercury = Array.Empty<DataObjects.Hardware.Mercury.FloorGroup>();

        /// <summary>
        /// The floor groups tke
        /// </summary>
        private IEnumerable<DataObjects.Hardware.ThyssenKrupp.FloorGroup> _floorGroupsTke = Array.Empty<DataObjects.Hardware.ThyssenKrupp.FloorGroup>();

        /// <summary>
        /// The floor groups kone
        /// </summary>
        private IEnumerable<DataObjects.Hardware.Kone.FloorGroup> _floorGroupsKone = Array.Empty<DataObjects.Hardware.Kone.FloorGroup>();

        /// <summary>
        /// The available page sizes
        /// </summary>
        private readonly int[] _pageSizes = { 10, 25, 50, 100 };

        /// <summary>
        /// The page size
        /// </summary>
        private int _pageSize = 25;

        /// <summary>
        /// The special filters
        /// </summary>
        private readonly KeyValuePair<int, string>[] _specialFilters =
        {
            new(0, "<All>"),
            new(1, "<Assigned>"),
            new(2, "Doors"),
            new(3, "Elevators"),
            new(4, "<Unassigned> Time Schedules"),
            new(5, "<Unassigned> Floor Groups"),
            new(6, "<Unassigned> Doors"),
            new(7, "<Assignable>"),
        };

        /// <summary>
        /// The special filter
        /// </summary>
        private int _specialFilter = 7;

        /// <summary>
        /// The parent controllers
        /// </summary>
        private KeyValuePair<Guid?, string>[] _parentControllers =
        {
            new(null, "<All Controllers>"),
        };

        /// <summary>
        /// The escort lookup
        /// </summary>
        private readonly KeyValuePair<string, Escort>[] _escortLookup =
        {
            new("Does not require an escort (default)", Escort.NotAnEscort),
            new("Is an escort", Escort.IsAnEscort),
            new("Requires an escort", Escort.RequiresAnEscort),
        };

        /// <summary>
        /// The user information
        /// </summary>
        private UserInfo _userInfo;

        /// <summary>
        /// The access level
        /// </summary>
        private AccessLevelGroup _accessLevel;

        /// <summary>
        /// The default set
        /// </summary>
        private TimeScheduleSet _defaultSet;

        /// <summary>
        /// The available items
        /// </summary>
        private IEnumerable<AccessLevelGroupAvailableItem> _availableItems = Array.Empty<AccessLevelGroupAvailableItem>();

        /// <summary>
        /// If <c>true</c> allows for data to be edited on '/accesslevels/{Id}'.
        /// </summary>
        private bool _editMode;

        /// <summary>
        /// The saving
        /// </summary>
        private bool _saving;

        /// <summary>
        /// The deleting
        /// </summary>
        private bool _deleting;

        /// <summary>
        /// The search criteria
        /// </summary>
        private string _searchCriteria;

        /// <summary>
        /// The enable time frame
        /// </summary>
        private bool _enableTimeFrame;

        /// <summary>
        /// Gets or sets the server side validator.
        /// </summary>
        /// <value>The server side validator.</value>
        private ServerSideValidator _serverSideValidator;

        /// <summary>
        /// The edit context
        /// </summary>
        private FormlessEditContext _editContext;

        /// <summary>
        /// The active page index
        /// </summary>
        private int _activePageIndex;

        /// <summary>
        /// The license
        /// </summary>
        private DRARAVANFusion _license;

        /// <summary>
        /// The parent controller
        /// </summary>
        private Guid? _parentController;

        /// <summary>
        /// The security level lookup
        /// </summary>
        private KeyValuePair<string, SecurityLevel>[] _securityLevelLookup;

        /// <summary>
        /// Returns item collection with the filter applied.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{AccessLevelGroupItem}"/>value.</returns>
        private IEnumerable<AccessLevelGroupItem> _itemFilter => _accessLevel?.Items
            .Where(p => string.IsNullOrEmpty(_searchCriteria) ||
                        p.Address.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase) ||
                        p.Description.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase) ||
                        p.TimeScheduleDescription.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Returns item collection with the filter applied.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{AccessLevelGroupAvailableItem}"/>value.</returns>
        private IEnumerable<AccessLevelGroupAvailableItem> AvailableItemsPaged =>
            _availableItems.Where(ApplySpecialFilters)
                           .Where(p =>
                           {
                               // The controller filter applies only when a controller is picked; a
                               // null _parentController stands for the '<All Controllers>' entry,
                               // and then every item passes through the final return true.
                               if (_parentController != null)
                               {
                                   // The values are copied into locals so that HasValue and
                                   // GetValueOrDefault read one consistent pair; together the
                                   // checks below give the same result as the lifted == on Guid?
                                   // that RenderEditor uses for its count.
                                   System.Nullable<Guid> parentKey = p.ParentKey;
                                   System.Nullable<Guid> parentController = _parentController;
                                   // Because _parentController has a value here, an item without a
                                   // ParentKey fails this test and is dropped, so items with no
                                   // parent never appear while a controller is picked.
                                   if (parentKey.HasValue != parentController.HasValue)
                                   {
                                       return false;
                                   }

                                   if (!parentKey.HasValue)
                                   {
                                       return true;
                                   }

                                   // Both keys exist at this point, so the item stays only when
                                   // its parent controller key equals the picked one.
                                   return parentKey.GetValueOrDefault() == parentController.GetValueOrDefault();
                               }

                               // Without a picked controller every item passes; the search step
                               // then matches Address or Description without regard to case, and
                               // Skip/Take cut out one page, for example page index 2 at page size
                               // 25 skips 50 items and takes items 51 to 75.
                               return true;
                           })
                            .Where(p => string.IsNullOrEmpty(_searchCriteria) ||
                            p.Address.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase) ||
                            p.Description.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase))
                           .Skip(_activePageIndex * _pageSize)
                           .Take(_pageSize);

        /// <summary>
        /// Renders the component.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The Loading component is emitted on every render, before any early return, so the
            // indicator bound to LoadState is always present. The sequence numbers in this file
            // are fixed per call site so Blazor's diff can match frames between renders; new code
            // needs its own unused numbers.
            builder.OpenComponent<Loading>(0);
            builder.AddAttribute(1, "LoadState", LoadState);
            builder.CloseComponent();

            // Nothing past the indicator renders until loading has finished, since _userInfo and
            // _accessLevel are filled inside the LoadState task in OnInitializedAsync.
            if (LoadState == null || LoadState.IsLoading)
            {
                return;
            }

            // Users whose stored rights lack PERSONNELTABA, or for whom no UserInfo was loaded,
            // see only the NoAccess component.
            if (_userInfo == null || !(bool)_userInfo[UserRights.PERSONNELTABA])
            {
                // NoAccess takes the place of the content and the method returns before any of the
                // access level layout is built.
                builder.OpenComponent<NoAccess>(2);
                builder.CloseComponent();
                return;
            }

            // _accessLevel stays null when the group request in OnInitializedAsync was not
            // successful; the page then shows only the loading component.
            if (_accessLevel != null)
            {
                builder.OpenComponent<BSRow>(3);
                builder.AddAttribute(4, "Class", "d-flex py-2 px-2");
                // RenderContent is passed as a method group cast to RenderFragment; this pattern
                // repeats through the file so each section's builder code sits in its own method
                // and can be read on its own.
                builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderContent);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders the summary and main columns.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderContent(RenderTreeBuilder builder)
        {
            // Splits the row into a 3-column summary and a 9-column main area, which together fill
            // the 12-column grid width.
            builder.OpenComponent<BSCol>(6);
            builder.AddAttribute(7, "XS", "3");
            builder.AddAttribute(8, "Class", "pt-3");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderSummary);
            builder.CloseComponent();

            builder.OpenComponent<BSCol>(66);
            builder.AddAttribute(67, "XS", "9");
            builder.AddAttribute(68, "ChildContent", (RenderFragment)RenderMain);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the access level summary.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderSummary(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BSRow>(10);
            builder.AddAttribute(11, "Class", "pt-4");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<BSCol>(13);
                row.AddAttribute(14, "Class", "d-flex justify-content-center");
                row.AddAttribute(15, "ChildContent", (RenderFragment)(col =>
                {
                    col.OpenElement(16, "div");
                    col.AddAttribute(17, "class", "pt-4");

                    // The icon row and the overview row sit inside one padded div within the
                    // centered column, so they stack one under the other.
                    col.OpenComponent<BSRow>(18);
                    col.AddAttribute(19, "ChildContent", (RenderFragment)RenderIcon);
                    col.CloseComponent();

                    col.OpenComponent<BSRow>(34);
                    col.AddAttribute(35, "Class", "mt-2");
                    col.AddAttribute(36, "ChildContent", (RenderFragment)RenderOverview);
                    col.CloseComponent();

                    col.CloseElement();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the access level icon.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderIcon(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BSCol>(20);
            builder.AddAttribute(21, "Class", "text-center");
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(col =>
            {
                col.OpenElement(23, "div");
                col.AddAttribute(24, "class", "px-1 text-truncate");
                // CanAssign is compared with true, so both false and a missing value give the
                // 'cannot be assigned' tooltip, while an assignable group gets an empty title.
                col.AddAttribute(25, "title", _accessLevel.CanAssign == true ? string.Empty : "Access level cannot be assigned");
                col.OpenElement(26, "span");
                col.AddAttribute(27, "class", "fa-layers fa-fw fa-4x");
                // Static icon markup goes in through AddMarkupContent because it holds no data
                // from the group; only the square's color class below depends on the group.
                col.AddMarkupContent(28, "<i class=\"fa-duotone fa-folder\" data-fa-transform=\"shrink-2 left-2 down-2\"></i>");
                col.OpenElement(29, "i");
                // The inner square is blue for Standard groups and green for every other group
                // type, layered between the folder and lock icons by the fa-layers span.
                col.AddAttribute(30, "class", "fa-solid fa-square " + (_accessLevel.GroupType == AccessLevelType.Standard ? "text-blue" : "text-green"));
                col.AddAttribute(31, "data-fa-transform", "shrink-6 up-3 right-3");
                col.CloseElement();
                col.AddMarkupContent(32, "<i class=\"fa-duotone fa-lock fa-inverse\" data-fa-transform=\"shrink-9 up-3 right-3\"></i>");
                col.CloseElement();
                col.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the access level overview.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderOverview(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BSCol>(37);
            builder.AddAttribute(38, "Class", "text-center");
            builder.AddAttribute(39, "ChildContent", (RenderFragment)(col =>
            {
                col.OpenElement(40, "h2");
                col.OpenElement(41, "b");
                // The group name is the summary title; AddContent writes it as text, unlike the
                // icon strings added as markup.
                col.AddContent(42, _accessLevel.Name);
                col.CloseElement();
                col.CloseElement();

                if (!string.IsNullOrEmpty(_accessLevel.Description))
                {
                    col.OpenElement(43, "span");
                    col.AddAttribute(44, "class", "small d-block mt-1");
                    col.AddContent(45, _accessLevel.Description);
                    col.CloseElement();
                }

                // The default time schedule line appears only when DefaultTimeSchedule is a key in
                // _timeSchedules, the dictionary built from the time schedule sets at load time;
                // otherwise the line is left out.
                if (_timeSchedules.TryGetValue(_accessLevel.DefaultTimeSchedule, out TimeScheduleSet timeSchedule))
                {
                    col.OpenElement(46, "span");
                    col.AddAttribute(47, "class", "small d-block mt-1");
                    col.AddMarkupContent(48, "<i class=\"fa-duotone fa-timer mr-2\"></i>");
                    col.AddContent(49, timeSchedule.Description);
                    col.CloseElement();
                }

                // Security level, escort and time frame are shown only for Standard groups,
                // matching the editor, which stops after Name and Description for other types.
                if (_accessLevel.GroupType == AccessLevelType.Standard)
                {
                    col.OpenElement(50, "span");
                    col.AddAttribute(51, "class", "small d-block mt-1");
                    col.AddMarkupContent(52, "<i class=\"fa-duotone fa-shield-keyhole mr-2\"></i>");
                    col.AddContent(53, _accessLevel.SecurityLevel);
                    col.AddMarkupContent(54, " security level");
                    col.CloseElement();

                    col.OpenElement(55, "span");
                    col.AddAttribute(56, "class", "small d-block mt-1");
                    col.AddMarkupContent(57, "<i class=\"fa-duotone fa-people-simple mr-2\"></i>");
                    // A null Escort and NotAnEscort both fall to the default arm and read 'Does
                    // not require an escort'.
                    string escort = _accessLevel.Escort switch
                    {
                        Escort.IsAnEscort => "Is an escort",
                        Escort.RequiresAnEscort => "Requires an escort",
                        _ => "Does not require an escort",
                    };
                    col.AddContent(58, escort);
                    col.CloseElement();

                    // The date range appears only when both ends are set, so a group with just an
                    // Activation date shows no range here.
                    if (_accessLevel.Activation.HasValue && _accessLevel.Deactivation.HasValue)
                    {
                        col.OpenElement(59, "span");
                        col.AddAttribute(60, "class", "small d-block mt-1");
                        col.AddMarkupContent(61, "<i class=\"fa-duotone fa-calendar-days mr-2\"></i>");
                        // ToShortDateString formats with the current culture's short date pattern.
                        col.AddContent(62, _accessLevel.Activation.Value.ToShortDateString());
                        col.AddContent(63, " - ");
                        col.AddContent(64, _accessLevel.Deactivation.Value.ToShortDateString());
                        col.CloseElement();
                    }
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the main card.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderMain(RenderTreeBuilder builder)
        {
            // The main area is one full-width column holding a single card.
            builder.OpenComponent<BSRow>(69);
            builder.AddAttribute(70, "Class", "pt-3 mb-1");
            builder.AddAttribute(71, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<BSCol>(72);
                row.AddAttribute(73, "XS", "12");
                row.AddAttribute(74, "ChildContent", (RenderFragment)(col =>
                {
                    // The dark card holds the toolbar and then either the editor or the filter
                    // with the assigned-items table.
                    col.OpenComponent<BSCard>(75);
                    col.AddAttribute(76, "Color", BlazorStrap.Color.Dark);
                    col.AddAttribute(77, "Class", "py-2 px-4 mb-4 border border-tertiary");
                    col.AddAttribute(78, "ChildContent", (RenderFragment)RenderCard);
                    col.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the card content.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BSRow>(79);
            builder.AddAttribute(80, "Class", "pr-2");
            builder.AddAttribute(81, "ChildContent", (RenderFragment)RenderToolbar);
            builder.CloseComponent();

            // In edit mode the editor replaces the filter card and assigned-items table. It sits
            // inside the Indicator with context 'saving-fetching', the same key EnableEditMode and
            // Save pass to IndicatorService, so their progress shows over the editor.
            if (_editMode)
            {
                builder.OpenComponent<Components.ProgressIndicator.Indicator>(123);
                builder.AddAttribute(124, "IndicatorContext", "saving-fetching");
                builder.AddAttribute(125, "ChildContent", (RenderFragment)RenderEditor);
                builder.CloseComponent();
                return;
            }

            // Outside edit mode the filter searches the stored group items through _itemFilter,
            // matching address, description or schedule description without regard to case.
            builder.OpenComponent<FilterCard>(356);
            builder.AddAttribute(357, "SearchMessage", "Filter:");
            builder.AddAttribute(358, "Placeholder", "Enter text to filter");
            builder.AddAttribute(359, "OnSearch", EventCallback.Factory.Create<string>(this, OnSearch));
            builder.AddAttribute(360, "SearchCriteria", _searchCriteria);
            // Any change of the filter text also resets _activePageIndex to 0, so the pager starts
            // again on its first page for the shorter filtered list.
            builder.AddAttribute(361, "SearchCriteriaChanged", EventCallback.Factory.Create<string>(this, value => { _searchCriteria = value; _activePageIndex = 0; }));
            builder.CloseComponent();

            builder.OpenComponent<BSRow>(362);
            builder.AddAttribute(363, "Class", "px-2");
            builder.AddAttribute(364, "ChildContent", (RenderFragment)RenderAssignedItems);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the title and action buttons.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BSCol>(82);
            builder.AddAttribute(83, "ChildContent", (RenderFragment)(col =>
            {
                // The title and description headings show only outside edit mode, where the
                // editor's Name and Description fields take their place.
                if (!_editMode)
                {
                    col.OpenElement(84, "h2");
                    col.AddAttribute(85, "class", "mt-2");
                    col.AddContent(86, _accessLevel?.Name);
                    col.CloseElement();
                    col.OpenElement(88, "h5");
                    col.AddAttribute(89, "class", "mt-2");
                    col.AddContent(90, _accessLevel?.Description);
                    col.CloseElement();
                }
            }));
            builder.CloseComponent();

            // The action buttons sit in one right-aligned div after the title column.
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "d-flex justify-content-end mt-1 mb-1");
            if (_editMode)
            {
                // While a save runs, the save button becomes a spinner with no OnClick, so it
                // cannot start a second save; Save also checks _saving itself.
                if (_saving)
                {
                    builder.OpenComponent<BSButton>(94);
                    builder.AddAttribute(95, "Color", BlazorStrap.Color.None);
                    builder.AddAttribute(96, "Class", "btn-link text-success");
                    builder.AddAttribute(97, "ChildContent", (RenderFragment)(button =>
                        button.AddMarkupContent(98, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span>")));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<BSButton>(99);
                    builder.AddAttribute(100, "Color", BlazorStrap.Color.None);
                    builder.AddAttribute(101, "Class", "btn-link text-success");
                    // Save returns a Task, so the EventCallback awaits it and re-renders when it
                    // completes, which is when the spinner gives way to the save icon again.
                    builder.AddAttribute(102, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                    builder.AddAttribute(103, "ChildContent", (RenderFragment)(button =>
                        button.AddMarkupContent(104, "<i class=\"far fa-save mr-1\"></i>")));
                    builder.CloseComponent();
                }

                builder.OpenComponent<BSButton>(105);
                builder.AddAttribute(106, "Color", BlazorStrap.Color.None);
                builder.AddAttribute(107, "Class", "btn-link text-danger");
                // The cancel button stays available even while a save runs; CancelEditMode rolls
                // back tracked changes.
                builder.AddAttribute(108, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEditMode));
                builder.AddAttribute(109, "ChildContent", (RenderFragment)(button =>
                    button.AddMarkupContent(110, "<i class=\"fas fa-times\"></i>")));
                builder.CloseComponent();
            }
            else if ((bool)_userInfo[UserRights.AllowEditAxsLvlGroup])
            {
                builder.OpenComponent<BSButton>(111);
                builder.AddAttribute(112, "Color", BlazorStrap.Color.None);
                builder.AddAttribute(113, "Class", "btn-link");
                builder.AddAttribute(114, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EnableEditMode));
                builder.AddAttribute(115, "ChildContent", (RenderFragment)(button =>
                    button.AddMarkupContent(116, "<i class=\"fas fa-pencil-alt\"></i>")));
                builder.CloseComponent();
            }

            // Delete is offered only outside edit mode, so a group cannot be removed while its
            // edit session is open.
            if (!_editMode)
            {
                if (_deleting)
                {
                    // While the delete request runs, a plain spinner button with no handler
                    // replaces the trash button; _deleting stays true after success because the
                    // page navigates away.
                    builder.AddMarkupContent(117, "<button type=\"button\" class=\"btn btn-link\"><span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span></button>");
                }
                else if ((bool)_userInfo[UserRights.AllowEditAxsLvlGroup])
                {
                    builder.OpenElement(118, "button");
                    builder.AddAttribute(119, "type", "button");
                    builder.AddAttribute(120, "class", "btn btn-link");
                    // The lambda discards the mouse event and returns Delete's task, so the
                    // callback awaits both the confirmation dialog and the request.
                    builder.AddAttribute(121, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, p => Delete()));
                    builder.AddMarkupContent(122, "<i class=\"fas fa-trash-alt\"></i>");
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Renders the editor shown in edit mode.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderEditor(RenderTreeBuilder builder)
        {
            // FormlessEditContext wraps _accessLevel as its model. The reference captured below is
            // what Save, Update and CancelEditMode call Validate and MarkAsUnmodified on, so those
            // methods need the editor to have rendered at least once.
            builder.OpenComponent<FormlessEditContext>(126);
            builder.AddAttribute(127, "Model", _accessLevel);
            // The EditContext argument is not used; the same RenderForm fragment is returned for
            // any context.
            builder.AddAttribute(128, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
            builder.AddComponentReferenceCapture(242, value => _editContext = (FormlessEditContext)value);
            builder.CloseComponent();

            // In edit mode the same search text filters the available items by address and
            // description, and RenderFilters adds the special and controller combos inside this
            // card.
            builder.OpenComponent<FilterCard>(244);
            builder.AddAttribute(245, "SearchMessage", "Filter:");
            builder.AddAttribute(246, "Placeholder", "Enter text to filter");
            builder.AddAttribute(247, "OnSearch", EventCallback.Factory.Create<string>(this, OnSearch));
            builder.AddAttribute(248, "SearchCriteria", _searchCriteria);
            builder.AddAttribute(249, "SearchCriteriaChanged", EventCallback.Factory.Create<string>(this, value => { _searchCriteria = value; _activePageIndex = 0; }));
            builder.AddAttribute(250, "ChildContent", (RenderFragment)RenderFilters);
            builder.CloseComponent();

            builder.OpenElement(273, "div");
            builder.AddAttribute(274, "class", "mb-3 px-3");
            // The pagers, page size pickers and table appear only when the current page has at
            // least one item; otherwise a non-empty search shows NoSearchResults and an empty
            // search shows nothing.
            if (AvailableItemsPaged?.Any() == true)
            {
                // The count applies the same special, controller and search filters as
                // AvailableItemsPaged, but without Skip and Take, so it covers all pages; the
                // lifted == on Guid? drops items without a ParentKey once a controller is picked,
                // as the longer check there does.
                int count = _availableItems.Where(ApplySpecialFilters)
                                           .Where(p => _parentController == null || p.ParentKey == _parentController)
                                           .Count(p => string.IsNullOrEmpty(_searchCriteria) ||
                                                       p.Address.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase) ||
                                                       p.Description.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase));
                // Ceiling division: 51 matching items at page size 25 give (51 + 24) / 25 = 3
                // pages, while exactly 50 give 74 / 25 = 2.
                int pageCount = (count + _pageSize - 1) / _pageSize;

                builder.OpenElement(275, "div");
                builder.AddAttribute(276, "class", "float-left");
                builder.OpenComponent<DxPager>(277);
                builder.AddAttribute(278, "PageCount", pageCount);
                builder.AddAttribute(279, "ActivePageIndex", _activePageIndex);
                // Both pagers write the same _activePageIndex, so paging at the bottom also moves
                // the top pager on the next render.
                builder.AddAttribute(280, "ActivePageIndexChanged", EventCallback.Factory.Create<int>(this, value => _activePageIndex = value));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(282, "div");
                builder.AddAttribute(283, "class", "float-right");
                builder.OpenElement(284, "div");
                builder.AddAttribute(285, "class", "form-group form-inline");
                builder.OpenComponent<BSLabel>(286);
                builder.AddAttribute(287, "Class", "mr-2");
                builder.AddAttribute(288, "ChildContent", (RenderFragment)(label => label.AddContent(289, "Page Size:")));
                builder.CloseComponent();
                builder.OpenComponent<DxComboBox<int, int>>(291);
                builder.AddAttribute(292, "Data", _pageSizes);
                builder.AddAttribute(293, "Value", _pageSize);
                // A new page size restarts at the first page; without that, switching to 100 while
                // on page index 5 would skip 500 items.
                builder.AddAttribute(294, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { _pageSize = value; _activePageIndex = 0; }));
                // ValueExpression names the bound field so the combo can identify it to the edit
                // context.
                builder.AddAttribute(295, "ValueExpression", (Expression<Func<int>>)(() => _pageSize));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                // The table lists only the current page; RenderAvailableItems reads
                // AvailableItemsPaged again to get it.
                builder.OpenComponent<BSTable>(296);
                builder.AddAttribute(297, "Class", "search-result");
                builder.AddAttribute(298, "ChildContent", (RenderFragment)RenderAvailableItems);
                builder.CloseComponent();

                // The pager and page size picker are repeated below the table with their own
                // sequence numbers but the same bindings as the pair above.
                builder.OpenElement(333, "div");
                builder.AddAttribute(334, "class", "float-left");
                builder.OpenComponent<DxPager>(335);
                builder.AddAttribute(336, "PageCount", pageCount);
                builder.AddAttribute(337, "ActivePageIndex", _activePageIndex);
                builder.AddAttribute(338, "ActivePageIndexChanged", EventCallback.Factory.Create<int>(this, value => _activePageIndex = value));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(340, "div");
                builder.AddAttribute(341, "class", "float-right");
                builder.OpenElement(342, "div");
                builder.AddAttribute(343, "class", "form-group form-inline");
                builder.OpenComponent<BSLabel>(344);
                builder.AddAttribute(345, "Class", "mr-2");
                builder.AddAttribute(346, "ChildContent", (RenderFragment)(label => label.AddContent(347, "Page Size:")));
                builder.CloseComponent();
                builder.OpenComponent<DxComboBox<int, int>>(349);
                builder.AddAttribute(350, "Data", _pageSizes);
                builder.AddAttribute(351, "Value", _pageSize);
                builder.AddAttribute(352, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { _pageSize = value; _activePageIndex = 0; }));
                builder.AddAttribute(353, "ValueExpression", (Expression<Func<int>>)(() => _pageSize));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (!string.IsNullOrEmpty(_searchCriteria))
            {
                // With a search text but no matching item on the page, NoSearchResults echoes the
                // text back.
                builder.OpenComponent<NoSearchResults>(354);
                builder.AddAttribute(355, "SearchCriteria", _searchCriteria);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Renders the edit form.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderForm(RenderTreeBuilder builder)
        {
            // FluentValidationValidator attaches the model's FluentValidation rules to the edit
            // context, so _editContext.Validate in Save and Update checks them.
            builder.OpenComponent<FluentValidationValidator>(129);
            builder.CloseComponent();

            // ServerSideValidator is captured so Update can show field errors returned by the
            // server when the PUT fails validation.
            builder.OpenComponent<ServerSideValidator>(131);
            builder.AddComponentReferenceCapture(132, value => _serverSideValidator = (ServerSideValidator)value);
            builder.CloseComponent();

            // DxFormLayout arranges the items from RenderFormItems on a 12-column grid: ColSpanMd
            // 12 fills a row and 6 takes half of one.
            builder.OpenComponent<DxFormLayout>(134);
            builder.AddAttribute(135, "ChildContent", (RenderFragment)RenderFormItems);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the edit form items.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderFormItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayoutItem>(136);
            builder.AddAttribute(137, "Caption", "Name");
            builder.AddAttribute(138, "ColSpanMd", 12);
            builder.AddAttribute(139, "Template", (RenderFragment<object>)(context => item =>
            {
                item.OpenComponent<DxTextBox>(140);
                item.AddAttribute(141, "Text", _accessLevel.Name);
                // TextChanged writes straight into _accessLevel, the tracked group, so the edit
                // lands on the object that Update sends and CancelEditMode rolls back;
                // TextExpression and the ValidationMessage For point at the same property.
                item.AddAttribute(142, "TextChanged", EventCallback.Factory.Create<string>(this, value => _accessLevel.Name = value));
                item.AddAttribute(143, "TextExpression", (Expression<Func<string>>)(() => _accessLevel.Name));
                item.CloseComponent();
                item.OpenComponent<ValidationMessage<string>>(145);
                item.AddAttribute(146, "For", (Expression<Func<string>>)(() => _accessLevel.Name));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DxFormLayoutItem>(148);
            builder.AddAttribute(149, "Caption", "Description");
            builder.AddAttribute(150, "ColSpanMd", 12);
            builder.AddAttribute(151, "Template", (RenderFragment<object>)(context => item =>
            {
                item.OpenComponent<DxTextBox>(152);
                item.AddAttribute(153, "Text", _accessLevel.Description);
                // Description binds the same way as Name: text, change handler, expression and its
                // own validation message.
                item.AddAttribute(154, "TextChanged", EventCallback.Factory.Create<string>(this, value => _accessLevel.Description = value));
                item.AddAttribute(155, "TextExpression", (Expression<Func<string>>)(() => _accessLevel.Description));
                item.CloseComponent();
                item.OpenComponent<ValidationMessage<string>>(157);
                item.AddAttribute(158, "For", (Expression<Func<string>>)(() => _accessLevel.Description));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            // Groups that are not Standard can change only Name and Description; the remaining
            // fields are not rendered for them.
            if (_accessLevel.GroupType != AccessLevelType.Standard)
            {
                return;
            }

            builder.OpenComponent<DxFormLayoutItem>(159);
            builder.AddAttribute(160, "Caption", "Default Time Schedule");
            builder.AddAttribute(161, "ColSpanMd", 12);
            builder.AddAttribute(162, "Template", (RenderFragment<object>)(context => item =>
            {
                item.OpenComponent<DxComboBox<TimeSchedule, Guid>>(163);
                // The choices come from the first time schedule set only (_defaultSet), shown by
                // Description and stored by the schedule's UniqueKey.
                item.AddAttribute(164, "Data", _defaultSet.TimeSchedules);
                item.AddAttribute(165, "TextFieldName", "Description");
                item.AddAttribute(166, "ValueFieldName", "UniqueKey");
                item.AddAttribute(167, "Value", _accessLevel.DefaultTimeSchedule);
                item.AddAttribute(168, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => _accessLevel.DefaultTimeSchedule = value));
                item.AddAttribute(169, "ValueExpression", (Expression<Func<Guid>>)(() => _accessLevel.DefaultTimeSchedule));
                item.CloseComponent();
                item.OpenComponent<ValidationMessage<Guid>>(171);
                item.AddAttribute(172, "For", (Expression<Func<Guid>>)(() => _accessLevel.DefaultTimeSchedule));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DxFormLayoutItem>(173);
            builder.AddAttribute(174, "Caption", "Security Level");
            builder.AddAttribute(175, "ColSpanMd", 6);
            builder.AddAttribute(176, "Template", (RenderFragment<object>)(context => item =>
            {
                item.OpenComponent<DxComboBox<KeyValuePair<string, SecurityLevel>, SecurityLevel>>(177);
                // Only security levels the user holds an assign right for are offered;
                // OnInitializedAsync built _securityLevelLookup from those rights.
                item.AddAttribute(178, "Data", _securityLevelLookup);
                item.AddAttribute(179, "TextFieldName", "Key");
                item.AddAttribute(180, "ValueFieldName", "Value");
                item.AddAttribute(181, "Value", _accessLevel.SecurityLevel);
                item.AddAttribute(182, "ValueChanged", EventCallback.Factory.Create<SecurityLevel>(this, value => _accessLevel.SecurityLevel = value));
                item.AddAttribute(183, "ValueExpression", (Expression<Func<SecurityLevel>>)(() => _accessLevel.SecurityLevel));
                item.CloseComponent();
                item.OpenComponent<ValidationMessage<SecurityLevel>>(185);
                item.AddAttribute(186, "For", (Expression<Func<SecurityLevel>>)(() => _accessLevel.SecurityLevel));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DxFormLayoutItem>(188);
            builder.AddAttribute(189, "Caption", "Escort Requirement");
            builder.AddAttribute(190, "ColSpanMd", 6);
            builder.AddAttribute(191, "Template", (RenderFragment<object>)(context => item =>
            {
                // The value type is Escort? so the combo binds to the nullable Escort property as
                // it stands.
                item.OpenComponent<DxComboBox<KeyValuePair<string, Escort>, Escort?>>(192);
                item.AddAttribute(193, "Data", _escortLookup);
                item.AddAttribute(194, "TextFieldName", "Key");
                item.AddAttribute(195, "ValueFieldName", "Value");
                item.AddAttribute(196, "Value", _accessLevel.Escort);
                item.AddAttribute(197, "ValueChanged", EventCallback.Factory.Create<Escort?>(this, value => _accessLevel.Escort = value));
                item.AddAttribute(198, "ValueExpression", (Expression<Func<Escort?>>)(() => _accessLevel.Escort));
                item.CloseComponent();
                item.OpenComponent<ValidationMessage<Escort?>>(200);
                item.AddAttribute(201, "For", (Expression<Func<Escort?>>)(() => _accessLevel.Escort));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            // The time frame group's header carries the Enable checkbox, and its items carry the
            // two date editors.
            builder.OpenComponent<DxFormLayoutGroup>(203);
            builder.AddAttribute(204, "ColSpanMd", 12);
            builder.AddAttribute(205, "HeaderTemplate", (RenderFragment)RenderTimeFrameHeader);
            builder.AddAttribute(216, "Items", (RenderFragment)RenderTimeFrameItems);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the time frame group header.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderTimeFrameHeader(RenderTreeBuilder builder)
        {
            // The header title markup holds no group data, so it is added as static markup.
            builder.AddMarkupContent(206, "<div class=\"float-left w-50\">Time Frame</div><div class=\"w-100\"></div>");
            builder.OpenElement(207, "div");
            builder.AddAttribute(208, "class", "float-right");
            builder.OpenComponent<DxCheckBox<bool>>(209);
            // The checkbox only flips _enableTimeFrame; switching it off disables the date editors
            // but leaves Activation and Deactivation with their current values.
            builder.AddAttribute(210, "CheckedChanged", EventCallback.Factory.Create<bool>(this, EnableTimeFrameChanged));
            builder.AddAttribute(211, "LabelPosition", LabelPosition.Left);
            builder.AddAttribute(212, "Checked", _enableTimeFrame);
            builder.AddAttribute(213, "CheckedExpression", (Expression<Func<bool>>)(() => _enableTimeFrame));
            builder.AddAttribute(214, "ChildContent", (RenderFragment)(label => label.AddContent(215, "Enable")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the time frame group items.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderTimeFrameItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayoutItem>(217);
            builder.AddAttribute(218, "Caption", "Activation");
            builder.AddAttribute(219, "ColSpanMd", 6);
            builder.AddAttribute(220, "ChildContent", (RenderFragment<object>)(context => item =>
            {
                item.OpenComponent<DxDateEdit<DateTime?>>(221);
                // Enabled follows _enableTimeFrame, which starts true only when the loaded group
                // had both dates.
                item.AddAttribute(222, "Enabled", _enableTimeFrame);
                item.AddAttribute(223, "Date", _accessLevel.Activation);
                item.AddAttribute(224, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _accessLevel.Activation = value));
                item.AddAttribute(225, "DateExpression", (Expression<Func<DateTime?>>)(() => _accessLevel.Activation));
                item.CloseComponent();
                item.OpenComponent<ValidationMessage<DateTime?>>(227);
                item.AddAttribute(228, "For", (Expression<Func<DateTime?>>)(() => _accessLevel.Activation));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DxFormLayoutItem>(230);
            builder.AddAttribute(231, "Caption", "Deactivation");
            builder.AddAttribute(232, "ColSpanMd", 6);
            builder.AddAttribute(233, "ChildContent", (RenderFragment<object>)(context => item =>
            {
                item.OpenComponent<DxDateEdit<DateTime?>>(234);
                // Deactivation follows the same pattern as Activation, bound to its own property
                // and validation message.
                item.AddAttribute(235, "Enabled", _enableTimeFrame);
                item.AddAttribute(236, "Date", _accessLevel.Deactivation);
                item.AddAttribute(237, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _accessLevel.Deactivation = value));
                item.AddAttribute(238, "DateExpression", (Expression<Func<DateTime?>>)(() => _accessLevel.Deactivation));
                item.CloseComponent();
                item.OpenComponent<ValidationMessage<DateTime?>>(240);
                item.AddAttribute(241, "For", (Expression<Func<DateTime?>>)(() => _accessLevel.Deactivation));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the special and controller filters.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderFilters(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FilterCardItem>(251);
            builder.AddAttribute(252, "Description", "Special:");
            builder.AddAttribute(253, "ChildContent", (RenderFragment)(filter =>
            {
                // The special filter value is the integer key from _specialFilters that
                // ApplySpecialFilters switches on; picking a new one returns to page 0.
                filter.OpenComponent<DxComboBox<KeyValuePair<int, string>, int>>(254);
                filter.AddAttribute(255, "Data", _specialFilters);
                filter.AddAttribute(256, "TextFieldName", "Value");
                filter.AddAttribute(257, "ValueFieldName", "Key");
                filter.AddAttribute(258, "Value", _specialFilter);
                filter.AddAttribute(259, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { _specialFilter = value; _activePageIndex = 0; }));
                filter.AddAttribute(260, "ValueExpression", (Expression<Func<int>>)(() => _specialFilter));
                filter.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<FilterCardItem>(262);
            builder.AddAttribute(263, "Description", "Controllers:");
            builder.AddAttribute(264, "ChildContent", (RenderFragment)(filter =>
            {
                // Controller choices come from _parentControllers, rebuilt in EnableEditMode; the
                // null key means no controller filter, and a new choice returns to page 0.
                filter.OpenComponent<DxComboBox<KeyValuePair<Guid?, string>, Guid?>>(265);
                filter.AddAttribute(266, "Data", _parentControllers);
                filter.AddAttribute(267, "TextFieldName", "Value");
                filter.AddAttribute(268, "ValueFieldName", "Key");
                filter.AddAttribute(269, "Value", _parentController);
                filter.AddAttribute(270, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, value => { _parentController = value; _activePageIndex = 0; }));
                filter.AddAttribute(271, "ValueExpression", (Expression<Func<Guid?>>)(() => _parentController));
                filter.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the table of available items.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderAvailableItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BSTableHead>(299);
            builder.AddAttribute(300, "ChildContent", (RenderFragment)(head =>
            {
                head.OpenComponent<BSTableRow>(301);
                head.AddAttribute(302, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<BSTableHeadCell>(303);
                    row.AddAttribute(304, "scope", "col");
                    row.AddAttribute(305, "ChildContent", (RenderFragment)(cell => cell.AddContent(306, "Assigned")));
                    row.CloseComponent();
                    row.OpenComponent<BSTableHeadCell>(308);
                    row.AddAttribute(309, "scope", "col");
                    row.AddAttribute(310, "ChildContent", (RenderFragment)(cell => cell.AddContent(311, "Address")));
                    row.CloseComponent();
                    row.OpenComponent<BSTableHeadCell>(313);
                    row.AddAttribute(314, "scope", "col");
                    row.AddAttribute(315, "ChildContent", (RenderFragment)(cell => cell.AddContent(316, "Description")));
                    row.CloseComponent();
                    row.OpenComponent<BSTableHeadCell>(318);
                    row.AddAttribute(319, "scope", "col");
                    row.AddAttribute(320, "ChildContent", (RenderFragment)(cell => cell.AddContent(321, "Time Schedule / Floor Group")));
                    row.CloseComponent();
                }));
                head.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<BSTableBody>(323);
            builder.AddAttribute(324, "ChildContent", (RenderFragment)(body =>
            {
                // Only the current page of AvailableItemsPaged is rendered.
                foreach (AccessLevelGroupAvailableItem item in AvailableItemsPaged)
                {
                    // Each row is given the item, the group being edited, the default set, the
                    // schedule dictionary and the three floor group lists loaded at start.
                    body.OpenComponent<AvailableItemTableRow>(325);
                    body.AddAttribute(326, "Data", item);
                    body.AddAttribute(327, "AccessLevel", _accessLevel);
                    body.AddAttribute(328, "DefaultSet", _defaultSet);
                    body.AddAttribute(329, "TimeSchedules", _timeSchedules);
                    body.AddAttribute(330, "MercuryFloorGroups", _floorGroupsMercury);
                    body.AddAttribute(331, "TkeFloorGroups", _floorGroupsTke);
                    body.AddAttribute(332, "KoneFloorGroups", _floorGroupsKone);
                    body.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the table of assigned items.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderAssignedItems(RenderTreeBuilder builder)
        {
            // The assigned table reads the stored group items, not the edited available items, so
            // it shows the last loaded group; when nothing matches it shows NoSearchResults even
            // with no search text.
            if (_itemFilter == null || !_itemFilter.Any())
            {
                builder.OpenComponent<NoSearchResults>(365);
                builder.AddAttribute(366, "SearchCriteria", _searchCriteria);
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<BSTable>(367);
            builder.AddAttribute(368, "Class", "search-result");
            builder.AddAttribute(369, "IsStriped", true);
            builder.AddAttribute(370, "ChildContent", (RenderFragment)(table =>
            {
                table.OpenComponent<BSTableHead>(371);
                table.AddAttribute(372, "ChildContent", (RenderFragment)(head =>
                {
                    head.OpenComponent<BSTableRow>(373);
                    head.AddAttribute(374, "ChildContent", (RenderFragment)(row =>
                    {
                        // The first header cell has no caption; its column holds the type image.
                        row.OpenComponent<BSTableHeadCell>(375);
                        row.AddAttribute(376, "scope", "col");
                        row.CloseComponent();
                        row.OpenComponent<BSTableHeadCell>(378);
                        row.AddAttribute(379, "scope", "col");
                        row.AddAttribute(380, "ChildContent", (RenderFragment)(cell => cell.AddContent(381, "Address")));
                        row.CloseComponent();
                        row.OpenComponent<BSTableHeadCell>(383);
                        row.AddAttribute(384, "scope", "col");
                        row.AddAttribute(385, "ChildContent", (RenderFragment)(cell => cell.AddContent(386, "Description")));
                        row.CloseComponent();
                        row.OpenComponent<BSTableHeadCell>(388);
                        row.AddAttribute(389, "scope", "col");
                        row.AddAttribute(390, "ChildContent", (RenderFragment)(cell => cell.AddContent(391, "Time Schedule / Floor Group")));
                        row.CloseComponent();
                    }));
                    head.CloseComponent();
                }));
                table.CloseComponent();

                table.OpenComponent<BSTableBody>(393);
                table.AddAttribute(394, "ChildContent", (RenderFragment)(body =>
                {
                    foreach (AccessLevelGroupItem item in _itemFilter)
                    {
                        body.OpenComponent<BSTableRow>(395);
                        body.AddAttribute(396, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenElement(397, "td");
                            // The first column shows an image chosen from the item's type by
                            // HardwareTreeItem.GetImage.
                            row.AddContent(398, HardwareTreeItem.GetImage(item.Type));
                            row.CloseElement();
                            row.OpenElement(400, "td");
                            row.AddAttribute(401, "class", "small");
                            row.AddContent(402, item.Address);
                            row.CloseElement();
                            row.OpenElement(404, "td");
                            row.AddAttribute(405, "class", "small");
                            row.AddContent(406, item.Description);
                            row.CloseElement();

                            // The schedule column picks one of three texts in order: a star and
                            // 'Default' when the item uses the group's default schedule, with the
                            // full description in the tooltip; else the floor group description
                            // when one is set; else the item's own schedule description.
                            if (item.TimeScheduleKey == _accessLevel.DefaultTimeSchedule)
                            {
                                row.OpenElement(407, "td");
                                row.AddAttribute(408, "class", "small");
                                row.AddAttribute(409, "title", item.TimeScheduleDescription);
                                row.AddMarkupContent(410, "<i class=\"fa-duotone fa-star\"></i> Default");
                                row.CloseElement();
                            }
                            else if (item.FloorGroupKey.HasValue)
                            {
                                row.OpenElement(411, "td");
                                row.AddAttribute(412, "class", "small");
                                row.AddContent(413, item.FloorGroupDescription);
                                row.CloseElement();
                            }
                            else
                            {
                                row.OpenElement(414, "td");
                                row.AddAttribute(415, "class", "small");
                                row.AddContent(416, item.TimeScheduleDescription);
                                row.CloseElement();
                            }
                        }));
                        body.CloseComponent();
                    }
                }));
                table.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// On initialized as an asynchronous operation.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        protected override async Task OnInitializedAsync()
        {
            // The base call runs first so that LoadState is in place before the task below starts.
            await base.OnInitializedAsync();

            await LoadState.StartTaskAsync(async task =>
            {
                // Five fixed steps: license, user info, time schedule sets, the group and the
                // first floor group list. Each license-gated list adds one to both maximum and
                // value, so with both enabled the bar ends at 7 of 7.
                task.ProgressMax = 5;
                task.ProgressValue = 0;

                _license = await LicenseProvider.Retrieve<DRARAVANFusion>();
                // A missing license shows an error dialog that Escape, an outside click or a
                // cancel button cannot close, yet loading goes on; the license-gated requests
                // below are then skipped because _license?[...] yields null.
                if (_license == null)
                {
                    Mixins.DisplayError(error: "Unable to retrieve license information." +
                        "</br>Please refresh licensing in DRARAVAN Fusion",
                        options: p =>
                        {
                            p.AllowEscapeKey = false;
                            p.ShowCancelButton = false;
                            p.AllowOutsideClick = false;
                        });
                }

                // The license step counts as done whatever its outcome.
                task.ProgressValue++;
                // _userInfo is read from client storage, not the API; the rights checks below and
                // in the render methods all read it.
                _userInfo = await Storage.Retrieve<UserInfo>();
                task.ProgressValue++;

                // Builds the security level choices in a fixed order, one per assign right held;
                // for example a user with only the Normal and High rights gets [Normal, High].
                List<KeyValuePair<string, SecurityLevel>> security = new();
                if (_userInfo[UserRights.AssignAxsLvl].AsBool())
                {
                    security.Add(new KeyValuePair<string, SecurityLevel>(
                        "Normal", SecurityLevel.Normal));
                }

                if (_userInfo[UserRights.AssignAxsLvl_Low].AsBool())
                {
                    security.Add(new KeyValuePair<string, SecurityLevel>(
                        "Low", SecurityLevel.Low));
                }

                if (_userInfo[UserRights.AssignAxsLvl_Medium].AsBool())
                {
                    security.Add(new KeyValuePair<string, SecurityLevel>(
                        "Medium", SecurityLevel.Medium));
                }

                if (_userInfo[UserRights.AssignAxsLvl_High].AsBool())
                {
                    security.Add(new KeyValuePair<string, SecurityLevel>(
                        "High", SecurityLevel.High));
                }

                if (_userInfo[UserRights.AssignAxsLvl_Custom1].AsBool())
                {
                    security.Add(new KeyValuePair<string, SecurityLevel>(
                        "Custom 1", SecurityLevel.Custom1));
                }

                if (_userInfo[UserRights.AssignAxsLvl_Custom2].AsBool())
                {
                    security.Add(new KeyValuePair<string, SecurityLevel>(
                        "Custom 2", SecurityLevel.Custom2));
                }

                if (_userInfo[UserRights.AssignAxsLvl_Custom3].AsBool())
                {
                    security.Add(new KeyValuePair<string, SecurityLevel>(
                        "Custom 3", SecurityLevel.Custom3));
                }

                if (_userInfo[UserRights.AssignAxsLvl_Custom4].AsBool())
                {
                    security.Add(new KeyValuePair<string, SecurityLevel>(
                        "Custom 4", SecurityLevel.Custom4));
                }

                // Stored as an array that the Security Level combo binds to as its Data.
                _securityLevelLookup = security.ToArray();

                TimeScheduleSet[] timeSets = await Storage.Retrieve<TimeScheduleSet[]>();

                // The first set becomes _defaultSet, which supplies the Default Time Schedule
                // choices and the set key compared in ApplySpecialFilters and CustomizeElement.
                _defaultSet = timeSets.FirstOrDefault();

                // _timeSchedules is keyed by each set's UniqueKey; ToDictionary throws if two sets
                // share a key.
                _timeSchedules = timeSets.ToDictionary(p => p.UniqueKey, p => p);
                task.ProgressValue++;

                // The route Id is converted through ShortGuid to get the group's Guid for the
                // request path.
                JSendResponse response = await HttpClient.GetJsendAsync($"/api/v2/hardware/accesslevel/group/{((ShortGuid)Id).Guid}");

                // On an unsuccessful response _accessLevel stays null, and after loading the page
                // renders nothing more.
                if (response.IsSuccess())
                {
                    _accessLevel = response.Deserialize<AccessLevelGroup>();
                    // The time frame checkbox starts checked only when both Activation and
                    // Deactivation are present.
                    _enableTimeFrame = _accessLevel.Activation is not null && _accessLevel.Deactivation is not null;
                }

                task.ProgressValue++;
                response = await HttpClient.GetJsendAsync("api/v2/hardware/mercury/floorgroups");

                if (response.IsSuccess())
                {
                    // An unsuccessful floor group request leaves the field with its initial empty
                    // array.
                    _floorGroupsMercury = response.Deserialize<DataObjects.Hardware.Mercury.FloorGroup[]>();
                }

                task.ProgressValue++;
                // These lists are fetched only when the license flag at that key reads true;
                // otherwise their fields keep their empty arrays.
                if (_license?["Thyssenkrupp"]?.AsBool == true)
                {
                    // ProgressMax grows before the request and ProgressValue after it, keeping
                    // value and maximum in step.
                    task.ProgressMax++;
                    response = await HttpClient.GetJsendAsync("api/v2/hardware/thyssenkrupp/floorgroups");

                    if (response.IsSuccess())
                    {
                        _floorGroupsTke = response.Deserialize<DataObjects.Hardware.ThyssenKrupp.FloorGroup[]>();
                    }

                    task.ProgressValue++;
                }

                if (_license?["KoneDops"]?.AsBool == true)
                {
                    task.ProgressMax++;
                    response = await HttpClient.GetJsendAsync("api/v2/hardware/kone/floorgroups");

                    if (response.IsSuccess())
                    {
                        _floorGroupsKone = response.Deserialize<DataObjects.Hardware.Kone.FloorGroup[]>();
                    }

                    task.ProgressValue++;
                }
            });
        }

        /// <summary>
        /// Enables the edit mode.
        /// </summary>
        private async void EnableEditMode()
        {
            // Returns at once if edit mode is already on, so repeated clicks do not redo the reset
            // and tracking below.
            if (_editMode)
            {
                return;
            }

            _editMode = true;
            // Renders first so the editor, and the Indicator it sits in, exist before the items
            // request reports progress there.
            await InvokeAsync(StateHasChanged);

            // Available items are fetched only when none are held; Save empties them so the next
            // edit session loads them again.
            if (_availableItems == null || !_availableItems.Any())
            {
                await IndicatorService.StartTaskAsync(async task =>
                {
                    // Renders again once the indicator task has started so its progress display
                    // appears.
                    await InvokeAsync(StateHasChanged);

                    JSendResponse response = await HttpClient
                        .GetJsendAsync("/api/v2/hardware/accesslevel/group/items");

                    if (response.IsSuccess())
                    {
                        // A null body becomes an empty array, so the steps below always have a
                        // collection; an unsuccessful request leaves the previous value in place.
                        _availableItems = response.Deserialize<AccessLevelGroupAvailableItem[]>() ??
                           Array.Empty<AccessLevelGroupAvailableItem>();
                    }
                }, "saving-fetching", "Retrieving", "Available Items ...");
            }

            // The controller list holds one entry per distinct ParentKey among door items
            // ('0:Door') and IsMercuryElevator items that have a parent description, labelled
            // 'address - description'.
            List<KeyValuePair<Guid?, string>> items = _availableItems.Where(p => !string.IsNullOrEmpty(p.ParentDescription) && (p.Type == "0:Door" || p.IsMercuryElevator))
                                                                   .DistinctBy(p => p.ParentKey)
                                                                   .Select(p =>
                                                                   new KeyValuePair<Guid?, string>(p.ParentKey, $"{p.ParentAddress} - {p.ParentDescription}"))
                                                                   .ToList();

            // The null-keyed '<All Controllers>' entry goes first so the combo can clear the
            // controller filter.
            items.Insert(0, new KeyValuePair<Guid?, string>(null, "<All Controllers>"));
            _parentControllers = items.ToArray();

            // Resets every available item from the stored group before tracking starts, so each
            // edit session begins from the group's assignments rather than values left by an
            // earlier session.
            foreach (AccessLevelGroupAvailableItem? item in _availableItems)
            {
                item.IsDefault = false;
                item.TimeScheduleKey = null;
                item.FloorGroupKey = null;

                // The stored assignment is found by UniqueKey with a linear search per item.
                AccessLevelGroupItem assigned = _accessLevel.Items.FirstOrDefault(p => p.UniqueKey == item.UniqueKey);
                if (assigned == null)
                {
                    // Unassigned items that are neither IsMercuryElevator nor IsTkeElevator are
                    // preset to the group's default schedule and marked IsDefault.
                    if (!item.IsMercuryElevator && !item.IsTkeElevator)
                    {
                        item.TimeScheduleKey = _accessLevel.DefaultTimeSchedule;
                        item.IsDefault = true;
                    }

                    item.FloorGroupKey = null;
                }
                else
                {
                    // IsAssigned marks items already in the stored group; CustomizeElement
                    // combines it with State to color rows.
                    item.IsAssigned = true;
                    // Assigned elevators carry only their floor group, while other assigned items
                    // take their stored schedule key.
                    if (item.IsAnyElevator)
                    {
                        item.FloorGroupKey = assigned.FloorGroupKey;
                    }
                    else
                    {
                        item.TimeScheduleKey = assigned.TimeScheduleKey;
                        System.Nullable<Guid> timeScheduleKey = item.TimeScheduleKey;
                        Guid defaultTimeSchedule = _accessLevel.DefaultTimeSchedule;
                        // IsDefault is set only when the stored schedule key exists and equals the
                        // group default; a null key leaves it false.
                        if (timeScheduleKey.HasValue ? timeScheduleKey.HasValue ? timeScheduleKey.GetValueOrDefault() == defaultTimeSchedule : true : false)
                        {
                            item.IsDefault = true;
                        }
                    }
                }
            }

            // Tracking is switched on and BeginEdit called only after the reset above, so the
            // reset values are the starting point that CancelEditMode returns to and that Save's
            // State and EditState checks are read against.
            _accessLevel.Track = true;
            _accessLevel.BeginEdit();

            foreach (AccessLevelGroupAvailableItem? item in _availableItems)
            {
                item.Track = true;
                item.BeginEdit();
            }

            // Renders again so the filters, controller list and rows pick up the prepared items.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Cancels the edit mode.
        /// </summary>
        private void CancelEditMode()
        {
            // Cancelling outside edit mode does nothing.
            if (!_editMode)
            {
                return;
            }

            _editMode = false;

            // Marks the form unmodified before rolling back, so the edit context drops the field
            // changes of the discarded session.
            _editContext.MarkAsUnmodified();

            // Each item is rolled back and its tracking turned off; the next EnableEditMode resets
            // and tracks them again.
            foreach (AccessLevelGroupAvailableItem? item in _availableItems)
            {
                item.CancelEdit();
                item.Track = false;
            }

            // The group is rolled back last and its tracking switched off; nothing is sent to the
            // server, and the button's EventCallback re-renders the page.
            _accessLevel.CancelEdit();
            _accessLevel.Track = false;
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task Save()
        {
            // A click while a save is running is ignored.
            if (_saving)
            {
                return;
            }

            // Client-side validation runs before any request; a failure shows a warning toast and
            // leaves edit mode and _saving unchanged.
            if (!_editContext.Validate())
            {
                Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", SweetAlertIcon.Warning);
                return;
            }

            // _saving is set only after validation passes, so a form with errors never shows the
            // spinner.
            _saving = true;
            // success becomes true only at the very end of the task, so every early return below
            // keeps edit mode on.
            bool success = false;

            await IndicatorService.StartTaskAsync(async task =>
            {
                // Five progress steps: group update, added items, changed items, removed items and
                // the reload of the group.
                task.ProgressMax = 5;
                task.ProgressValue = 0;

                // The group update goes first; if it fails, nothing about the items is sent and
                // edit mode stays open.
                if (!await Update())
                {
                    _saving = false;
                    return;
                }

                task.ProgressValue++;
                // Items with State Added are new assignments. Elevators send only FloorGroupKey
                // and other items send TimeScheduleKey, which is null whenever IsDefault is set;
                // for example a door added with the default schedule sends its UniqueKey with both
                // keys null.
                var assigned = _availableItems.Where(p => p.State == EditState.Added)
                        .Select(p => new
                        {
                            p.UniqueKey,
                            TimeScheduleKey = p.IsAnyElevator ? null : p.IsDefault ? null : p.TimeScheduleKey,
                            FloorGroupKey = p.IsAnyElevator ? p.FloorGroupKey : null,
                        });

                // Changed items are ones already assigned (State Unaltered) whose tracked values
                // were edited; they use the same payload shape as added items.
                var changed = _availableItems.Where(p => p.State == EditState.Unaltered && p.EditState == EditState.Edited)
                                     .Select(p => new
                                     {
                                         p.UniqueKey,
                                         TimeScheduleKey = p.IsAnyElevator ? null : p.IsDefault ? null : p.TimeScheduleKey,
                                         FloorGroupKey = p.IsAnyElevator ? p.FloorGroupKey : null,
                                     });

                // Removed assignments are sent as their UniqueKey values only.
                IEnumerable<Guid> deleted = _availableItems
                    .Where(p => p.State == EditState.Deleted)
                    .Select(p => p.UniqueKey);

                if (assigned.Any())
                {
                    // A rejected item request shows its error and returns without setting success,
                    // as a failed group update does, so edit mode stays on with the item changes.
                    JSendResponse itemsResponse = await HttpClient.PostJSendAsync(
                        $"api/v2/hardware/accesslevel/group/{_accessLevel.UniqueKey}/items",
                        assigned);
                    if (!itemsResponse.IsSuccess())
                    {
                        Mixins.DisplayError(itemsResponse);
                        return;
                    }
                }

                // The three item requests run in the order POST, PUT, DELETE on the same path;
                // each runs only when it has something to send, and any failure shows the error
                // and stops the rest.
                task.ProgressValue++;
                if (changed.Any())
                {
                    JSendResponse itemsResponse = await HttpClient.PutJSendAsync(
                        $"api/v2/hardware/accesslevel/group/{_accessLevel.UniqueKey}/items",
                        changed);
                    if (!itemsResponse.IsSuccess())
                    {
                        Mixins.DisplayError(itemsResponse);
                        return;
                    }
                }

                task.ProgressValue++;
                if (deleted.Any())
                {
                    JSendResponse itemsResponse = await HttpClient.DeleteJSendAsync(
                        $"api/v2/hardware/accesslevel/group/{_accessLevel.UniqueKey}/items",
                        deleted);
                    if (!itemsResponse.IsSuccess())
                    {
                        Mixins.DisplayError(itemsResponse);
                        return;
                    }
                }

                task.ProgressValue++;
                // Clearing the items makes the next EnableEditMode fetch them again with the new
                // assignments.
                _availableItems = Array.Empty<AccessLevelGroupAvailableItem>();
                // Reloads the group so the summary, assigned table and time frame flag show the
                // saved state; if this request is not successful the earlier _accessLevel stays.
                JSendResponse response = await HttpClient.GetJsendAsync($"/api/v2/hardware/accesslevel/group/{_accessLevel.UniqueKey}");

                if (response.IsSuccess())
                {
                    // The reloaded group is a new object without tracking; the next EnableEditMode
                    // turns tracking on for it.
                    _accessLevel = response.Deserialize<AccessLevelGroup>();
                    _enableTimeFrame = _accessLevel.Activation is not null && _accessLevel.Deactivation is not null;
                }

                task.ProgressValue++;
                success = true;
            }, "saving-fetching", "Saving", "Please wait");

            // _saving is cleared whatever the outcome; edit mode ends only when every step ran.
            _saving = false;
            if (success)
            {
                _editMode = false;
            }
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task Delete()
        {
            // Asks for confirmation first; only a result Value of the string 'true' goes on, so
            // cancelling or closing the dialog returns without a request.
            SweetAlertResult choice = await Mixins.Service.FireAsync(new SweetAlertOptions
            {
                Title = "Are you sure?",
                Text = "Do you wish to remove this access level?",
                Icon = SweetAlertIcon.Warning,
                ShowCancelButton = true,
                ConfirmButtonText = "<i class='fas fa-trash-alt'></i> Yes, remove it!",
                ConfirmButtonAriaLabel = "Trash can, yes, remove it!",
                CancelButtonText = "No, keep it",
            });

            if (choice.Value != "true")
            {
                return;
            }

            // _deleting swaps the trash button for a spinner while the request runs.
            _deleting = true;
            // The DELETE goes to the group's own path, built from the loaded group's UniqueKey.
            JSendResponse response = await HttpClient.DeleteJSendAsync($"/api/v2/hardware/accesslevel/group/{_accessLevel.UniqueKey}");
            if (response.IsSuccess())
            {
                Mixins.DisplayToast(
                    "Access level was removed successfully",
                    icon: SweetAlertIcon.Success);

                // Drops the stored AccessLevelGroup[] entry before moving to the list page; the
                // two false arguments neither force a full page load nor replace the history
                // entry.
                await Storage.Remove<AccessLevelGroup[]>();
                NavigationManager.NavigateTo("/accesslevels", false, false);
            }
            else
            {
                // On failure the error is shown and clearing _deleting brings the trash button
                // back for another try.
                Mixins.DisplayError(response);
                _deleting = false;
            }
        }

        /// <summary>
        /// Called when [search].
        /// </summary>
        /// <param name="search">The search.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private Task OnSearch(string search)
        {
            // Setting the criteria re-filters both tables and the pager on the next render; the
            // pager starts again at its first page.
            _searchCriteria = search;
            _activePageIndex = 0;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Enables the time frame changed.
        /// </summary>
        /// <param name="value">The value.</param>
        private void EnableTimeFrameChanged(bool value)
        {
            // Only enables or disables the date editors; the bound dates keep their values.
            _enableTimeFrame = value;
        }

        /// <summary>
        /// Updates current instance.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task<bool> Update()
        {
            // An untouched group needs no request and counts as success, so Save goes on to the
            // items.
            if (_accessLevel.EditState == EditState.Unaltered)
            {
                return true;
            }

            // Update validates the form itself before sending, apart from the check Save makes.
            if (!_editContext.Validate())
            {
                Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", SweetAlertIcon.Warning);
                return false;
            }

            if (_accessLevel.EditState == EditState.Edited)
            {
                // Only an Edited group is sent, as the whole object by PUT to its UniqueKey path.
                JSendResponse response = await HttpClient.PutJSendAsync($"api/v2/hardware/accesslevel/group/{_accessLevel.UniqueKey}", _accessLevel);

                if (response.IsSuccess())
                {
                    Mixins.DisplayToast("Access level updated successfully ", icon: SweetAlertIcon.Success);
                    // After a successful PUT, the sent values become the local copy's baseline and
                    // it stays tracked, so a save that stops at a rejected item request keeps them
                    // in edit mode. Otherwise Save replaces that copy with the reloaded group.
                    _accessLevel.AcceptChanges();

                    return true;
                }

                // Server validation errors are shown on the form fields through the captured
                // ServerSideValidator and in a toast; any other failure shows the general error
                // dialog.
                if (response.HasFailedValidation())
                {
                    _serverSideValidator.DisplayErrors(response);
                    Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", SweetAlertIcon.Warning);
                    return false;
                }

                Mixins.DisplayError(response);
                return false;
            }

            // Any other edit state returns false, which makes Save stop before the item requests.
            return false;
        }

        /// <summary>
        /// Customizes the element.
        /// </summary>
        /// <param name="args">The <see cref="GridCustomizeElementEventArgs" /> instance containing the event data.</param>
        private void CustomizeElement(GridCustomizeElementEventArgs args)
        {
            // Styles only data rows of a grid; the first matching rule adds its CSS class and
            // returns, so the order below sets which color wins.
            if (args.ElementType == GridElementType.DataRow)
            {
                // The row's data item comes from its visible index; a row whose item is not an
                // AccessLevelGroupAvailableItem gets no class.
                AccessLevelGroupAvailableItem item = args.Grid.GetDataItem(args.VisibleIndex) as AccessLevelGroupAvailableItem;
                if (item == null)
                {
                    return;
                }

                // Items that cannot be assigned are greyed out and get no further styling.
                if (item.CanAssign != true)
                {
                    args.CssClass += "disabled bg-grey";
                    return;
                }

                // IsMercuryElevator items whose schedule set differs from _defaultSet are checked
                // for a missing floor group: a newly added one without a floor group turns red,
                // and an assigned one whose stored assignment has no floor group turns yellow.
                if (_defaultSet.UniqueKey != item.TimeScheduleSetKey && item.IsMercuryElevator)
                {
                    // The stored group items, not the edited state, decide which of the two checks
                    // applies.
                    AccessLevelGroupItem assigned = _accessLevel.Items.FirstOrDefault(p => p.UniqueKey == item.UniqueKey);
                    if (assigned == null)
                    {
                        if (item.State == EditState.Added)
                        {
                            if (item.FloorGroupKey is null)
                            {
                                args.CssClass += "text-white bg-red";
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (assigned.FloorGroupKey == null)
                        {
                            args.CssClass += "bg-warning";
                            return;
                        }
                    }
                }

                // Assigned items marked for removal and unassigned items marked for adding each
                // get their own background color.
                if (item.IsAssigned && item.State == EditState.Deleted)
                {
                    args.CssClass += "bg-red-2";
                    return;
                }

                if (!item.IsAssigned && item.State == EditState.Added)
                {
                    args.CssClass += "bg-blue-4";
                }
            }
        }

        /// <summary>
        /// Applies the special filters.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if item matches filter <c>false</c> otherwise.</returns>
        private bool ApplySpecialFilters(AccessLevelGroupAvailableItem item)
        {
            // Maps the _specialFilters key to a test; 7 (<Assignable>) is the starting value, and
            // an unknown key lets every item through. Key 4 keeps door types whose schedule set is
            // not _defaultSet or that have neither a schedule key nor IsDefault; key 6 keeps door
            // types missing from the stored group items. Keys 1 and 6 compare with
            // _accessLevel.Items, not the edited State.
            return _specialFilter switch
            {
                0 => true,
                1 => _accessLevel.Items.Any(p => p.UniqueKey == item.UniqueKey),
                2 => item.Type.EndsWith(":Door"),
                3 => item.IsAnyElevator,
                4 => (item.TimeScheduleSetKey != _defaultSet.UniqueKey || (item.TimeScheduleKey == null && !item.IsDefault)) && item.Type.EndsWith(":Door"),
                5 => item.FloorGroupKey is null && item.IsMercuryElevator,
                6 => item.Type.EndsWith(":Door") && _accessLevel.Items.All(p => p.UniqueKey != item.UniqueKey),
                7 => item.CanAssign == true,
                _ => true,
            };
        }
    }
}
