/*
 * Shows a dialog for creating one access level, in two stepper pages. The first page edits the
 * name, description, default time schedule, security level, escort rule and an optional activation
 * window. The second page lists the hardware items that can be added, with filters and paging.
 * Show() must run first: it opens the modal, loads the license, the user rights, the time schedule
 * sets, the floor groups and the items, and then creates the model that lets the form render.
 * Save() validates, turns the rows whose State is Insert into item entries, posts the model, and
 * on success raises AccessLevelAdded and navigates to the new level.
 */
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.Components.ProgressIndicator;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Client.DataObjects.Hardware.Mercury;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Flex.ChangeTracking;
using Flex.Common.License;
using Flex.Shared.DataObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using ThyssenKrupp = Flex.Client.DataObjects.Hardware.ThyssenKrupp;
using Kone = Flex.Client.DataObjects.Hardware.Kone;

namespace Flex.Client.Components.AccessLevels;

[Authorize]
public class AddAccessLevel : LoadableComponent
{
    /// <summary>
    /// Read again on every Show, so a license change takes effect the next time the dialog opens.
    /// Its result decides whether the two optional floor group lists are requested.
    /// </summary>
    [Inject]
    private ILicenseProvider LicenseProvider { get; set; }
    /// <summary>
    /// Used only after a successful save, to open the page of the access level just created.
    /// </summary>
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    /// <summary>
    /// Source of the user info, whose rights decide the security level choices, and of the time
    /// schedule sets that feed the default schedule combo and every item row.
    /// </summary>
    [Inject]
    private IStorageCaching Storage { get; set; }

    /// <summary>
    /// Shows the warning toasts for invalid input, the success toast, and the error dialogs for a
    /// missing license or a failed post.
    /// </summary>
    [Inject]
    private IAlertMixins Mixins { get; set; }

    [Inject]
    private ILogger<AddAccessLevel> Logger { get; set; }

    /// <summary>
    /// Carries the GET requests in Show and the single POST in Save. Relative paths are resolved
    /// against the client's base address.
    /// </summary>
    [Inject]
    private HttpClient HttpClient { get; set; }

    /// <summary>
    /// Receives the posted model after the server has accepted it.
    /// </summary>
    [Parameter]
    public EventCallback<CreateAccessLevelGroup> AccessLevelAdded { get; set; }

    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree. Show, the header click and
    /// the Close button all call it, so it is only usable after the component has rendered once.
    /// </summary>
    private BSModal Modal;

    /// <summary>
    /// Replaced in Show by the sets from storage, keyed by their UniqueKey. The whole dictionary is
    /// passed to every item row on the current page.
    /// </summary>
    private Dictionary<Guid, TimeScheduleSet> _timeSchedules = new();
    /// <summary>
    /// Starts empty so rows render before the floor group requests complete, or when they fail.
    /// </summary>
    private IEnumerable<FloorGroup> _floorGroupsMercury               = Array.Empty<FloorGroup>();
    /// <summary>
    /// Starts empty like the Mercury list. It is replaced only when the license flag for it is set
    /// and its request succeeds, so without that flag the rows receive an empty list.
    /// </summary>
    private IEnumerable<ThyssenKrupp.FloorGroup> _floorGroupsTke      = Array.Empty<ThyssenKrupp.FloorGroup>();
    /// <summary>
    /// Filled in the same way as _floorGroupsTke, under its own license flag. Every row receives
    /// all three floor group lists, whatever its type.
    /// </summary>
    private IEnumerable<Kone.FloorGroup> _floorGroupsKone             = Array.Empty<Kone.FloorGroup>();

    /// <summary>
    /// Applies the special filter, then the controller filter, then the search text, and only then
    /// pages. Paging must come last, or the page would be cut from rows that are later filtered
    /// out. For example, page index 2 with size 25 skips 50 matching rows and takes the next 25.
    /// </summary>
    private IEnumerable<AccessLevelGroupAvailableItem> AvailableItemsPaged =>
        _availableItems
                .Where(ApplySpecialFilters)
                .Where(p =>
                {
                    // A null controller means "<All Controllers>", so no row is excluded.
                    // Otherwise only rows whose ParentKey equals the chosen controller remain.
                    if (_parentController.HasValue)
                    {
                        return p.ParentKey == _parentController;
                    }

                    return true;
                })
                .Where(p => string.IsNullOrEmpty(_searchCriteria) || p.Address.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase) || p.Description.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase))
                .Skip(_activePageIndex * _pageSize)
                .Take(_pageSize);
    /// <summary>
    /// Starts empty so the paged list and the count are safe to read before Show() has run.
    /// </summary>
    private IEnumerable<AccessLevelGroupAvailableItem> _availableItems = Array.Empty<AccessLevelGroupAvailableItem>();

    /// <summary>
    /// The choices offered by both page size boxes. Each one is positive, so the ceiling division
    /// that computes the page count never divides by zero.
    /// </summary>
    private readonly int[] _pageSizes = new[]
    {
        10, 25, 50, 100
    };

    /// <summary>
    /// Must be one of _pageSizes so the size box shows it as selected.
    /// </summary>
    private int _pageSize = 25;

    /// <summary>
    /// The first entry is the label for the default escort rule.
    /// </summary>
    private readonly KeyValuePair<string, Escort>[] _escortLookup =
    {
        new("Does not require an escort (default)", Escort.NotAnEscort),
        new("Is an escort", Escort.IsAnEscort),
        new("Requires an escort", Escort.RequiresAnEscort)
    };

    /// <summary>
    /// Keys are the codes tested in ApplySpecialFilters. Key 7, "&lt;Assignable&gt;", is the
    /// starting filter.
    /// </summary>
    private readonly KeyValuePair<int, string>[] _specialFilters =
    {
        new KeyValuePair<int, string>(0, "<All>"),
        new KeyValuePair<int, string>(2, "Doors"),
        new KeyValuePair<int, string>(3, "Elevators"),
        new KeyValuePair<int, string>(4, "<Unassigned> Time Schedules"),
        new KeyValuePair<int, string>(5, "<Unassigned> Floor Groups"),
        new KeyValuePair<int, string>(6, "<Unassigned> Doors"),
        new KeyValuePair<int, string>(7, "<Assignable>"),
    };

    /// <summary>
    /// The list starts by showing only rows the user can assign.
    /// </summary>
    private int _specialFilter = 7;

    /// <summary>
    /// Always starts with the "&lt;All Controllers&gt;" entry, whose null key turns the controller
    /// filter off.
    /// </summary>
    private KeyValuePair<Guid?, string>[] _parentControllers =
    {
        new(null, "<All Controllers>")
    };

    /// <summary>
    /// Shared by the cards of both stepper pages.
    /// </summary>
    private const string CardClass = "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow";

    /// <summary>
    /// Captured from the rendered form. It is null until data first exists and the form renders,
    /// and Save sets it back to null after a successful add.
    /// </summary>
    private FormlessEditContext editContext;
    /// <summary>
    /// Captured from the form so that Save can attach field errors returned by the server. It
    /// exists only while the form is rendered.
    /// </summary>
    private ServerSideValidator serverSideValidator;
    /// <summary>
    /// The model being edited. While it is null the body shows only the loading indicator. Show
    /// assigns it at the end of loading, the inputs write into it, and Save fills its Items before
    /// posting it.
    /// </summary>
    private CreateAccessLevelGroup data;
    /// <summary>
    /// Read from storage in Show. Each AssignAxsLvl right it holds adds one entry to the security
    /// level choices.
    /// </summary>
    private UserInfo _userInfo;
    /// <summary>
    /// The first set returned from storage, or null when there is none. It supplies the default
    /// schedule combo, is passed to every row, and is the set that special filter 4 compares
    /// against.
    /// </summary>
    private TimeScheduleSet _defaultSet;
    /// <summary>
    /// Gates only the Enabled state of the two date pickers. It is never copied into data, so Save
    /// posts whatever Activation and Deactivation hold, even when the box is unchecked.
    /// </summary>
    private bool _enableTimeFrame;
    /// <summary>
    /// Zero-based page index, used by both pagers.
    /// </summary>
    private int _activePageIndex;
    /// <summary>
    /// Null when retrieval failed. The lookups in Show use null-conditional access, so a null
    /// license skips both optional floor group requests instead of throwing.
    /// </summary>
    private DRARAVANFusion _license;
    /// <summary>
    /// Null until Show builds it. The combo bound to it sits inside the form, which renders only
    /// after Show has set data, so the combo never sees the null.
    /// </summary>
    private KeyValuePair<string, SecurityLevel>[] _securityLevelLookup;
    /// <summary>
    /// Null selects all controllers.
    /// </summary>
    private Guid? _parentController = null;
    /// <summary>
    /// A null or empty value turns the text filter off. Otherwise a row is kept when its Address or
    /// its Description contains the text, ignoring case.
    /// </summary>
    private string _searchCriteria;

    /// <summary>
    /// Builds the modal: a header, a body holding the loading indicator and, once data exists, the
    /// two-step form, then a footer with Close and Add. Each frame carries a fixed sequence number
    /// that Blazor's diff uses to match frames between renders, so every number must stay tied to
    /// its position in this method.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Clicking the backdrop does not close the dialog, so a click outside cannot lose what has
        // been entered.
        __builder.OpenComponent<BSModal>(0);
        __builder.AddAttribute(1, "Class", "modal-partial-full");
        __builder.AddAttribute(2, "IgnoreClickOnBackdrop", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            // Clicking the header hides the modal just as Close does. Neither clears data, and the
            // next Show starts from scratch anyway.
            __builder2.OpenComponent<BSModalHeader>(4);
            __builder2.AddAttribute(5, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => Modal.Hide())));
            __builder2.AddAttribute(6, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.AddMarkupContent(7, "<span class=\"fa-layers fa-fw\"><i class=\"fa-duotone fa-folder\" data-fa-transform=\"shrink-2 left-2 down-2\"></i>\r\n            <i class=\"fa-solid fa-square text-blue\" data-fa-transform=\"shrink-6 up-3 right-3\"></i>\r\n            <i class=\"fa-duotone fa-lock fa-inverse\" data-fa-transform=\"shrink-9 up-3 right-3\"></i></span> Add an access level\r\n    ");
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(8, "\r\n    \r\n    ");
            __builder2.OpenComponent<BSModalBody>(9);
            __builder2.AddAttribute(10, "ChildContent", (RenderFragment)(__builder3 =>
            {
                // Rendered on every pass and ahead of the form, so progress is visible while data
                // is still null.
                __builder3.OpenComponent<Framework.Loading>(11);
                __builder3.AddAttribute(12, "LoadState", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<LoadState>(LoadState));
                __builder3.CloseComponent();
                // The form exists only after Show() has built data. Before that, only the loading
                // indicator renders.
                if (data != null)
                {
                    // Uses data as the model and passes its EditContext to the child content.
                    // FluentValidation, the server-side validator and every ValidationMessage
                    // inside therefore work on one shared context.
                    __builder3.OpenComponent<FormlessEditContext>(13);
                    __builder3.AddAttribute(14, "Model", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(data));
                    __builder3.AddAttribute(15, "TreeShakeValidation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder3.AddAttribute(16, "ChildContent", (RenderFragment<EditContext>)(EditContext => (__builder4) =>
                    {
                        // Validates the fields of data through FluentValidation. Its messages
                        // appear in the ValidationMessage placed under each input.
                        __builder4.OpenComponent<Blazored.FluentValidation.FluentValidationValidator>(17);
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(18, "\r\n                ");
                        __builder4.OpenComponent<ServerSideValidator>(19);
                        // Keeps the validator instance so that Save can show errors returned by
                        // the server.
                        __builder4.AddComponentReferenceCapture(20, (__value) => serverSideValidator = (Shared.ServerSideValidator)__value);
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(21, "\r\n                ");
                        // Holds two steps, Information and Items. BSStepperSelectedContent at the
                        // end renders the content of whichever step is selected.
                        __builder4.OpenComponent<BSStepperGroup>(22);
                        __builder4.AddAttribute(23, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.OpenComponent<BSStepperList>(24);
                            __builder5.AddAttribute(25, "ChildContent", (RenderFragment)(__builder6 =>
                            {
                                __builder6.OpenComponent<BSStepperLine>(26);
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(27, "\r\n                        ");
                                __builder6.OpenComponent<BSStepper>(28);
                                __builder6.AddAttribute(29, "ChildContent", (RenderFragment)(__builder7 =>
                                {
                                    __builder7.OpenComponent<BSStepperLabel>(30);
                                    __builder7.AddAttribute(31, "ChildContent", (RenderFragment)(__builder8 =>
                                    {
                                        __builder8.AddContent(32, "Information");
                                    }));
                                    __builder7.CloseComponent();
                                    __builder7.AddMarkupContent(33, "\r\n                            ");
                                    __builder7.OpenComponent<BSStepperContent>(34);
                                    __builder7.AddAttribute(35, "ChildContent", (RenderFragment)(__builder8 =>
                                    {
                                        __builder8.OpenComponent<BSCard>(36);
                                        __builder8.AddAttribute(37, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CardClass));
                                        __builder8.AddAttribute(38, "ChildContent", (RenderFragment)(__builder9 =>
                                        {
                                            __builder9.OpenComponent<DxFormLayout>(39);
                                            __builder9.AddAttribute(40, "ChildContent", (RenderFragment)(__builder10 =>
                                            {
                                                __builder10.OpenComponent<DxFormLayoutItem>(41);
                                                __builder10.AddAttribute(42, "Caption", "Name");
                                                __builder10.AddAttribute(43, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                                                __builder10.AddAttribute(44, "Template", (RenderFragment<dynamic>)(context => (__builder11) =>
                                                {
                                                    // TextChanged writes straight into data.Name.
                                                    // TextExpression and the For of the
                                                    // ValidationMessage below both point at that same
                                                    // property, so errors for Name show under this box.
                                                    __builder11.OpenComponent<DxTextBox>(45);
                                                    __builder11.AddAttribute(46, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(data.Name));
                                                    __builder11.AddAttribute<string>(47, "TextChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => data.Name = __value, data.Name))));
                                                    __builder11.AddAttribute(48, "TextExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>(() => data.Name));
                                                    __builder11.CloseComponent();
                                                    __builder11.AddMarkupContent(49, "\r\n                                                ");
                                                    __builder11.OpenComponent<ValidationMessage<string>>(50);
                                                    __builder11.AddAttribute(51, "For", RuntimeHelpers.TypeCheck<Expression<Func<string>>>(() => data.Name));
                                                    __builder11.CloseComponent();
                                                }));
                                                __builder10.CloseComponent();
                                                __builder10.AddMarkupContent(52, "\r\n                                        ");
                                                __builder10.OpenComponent<DxFormLayoutItem>(53);
                                                __builder10.AddAttribute(54, "Caption", "Description");
                                                __builder10.AddAttribute(55, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                                                __builder10.AddAttribute(56, "Template", (RenderFragment<dynamic>)(context => (__builder11) =>
                                                {
                                                    __builder11.OpenComponent<DxTextBox>(57);
                                                    __builder11.AddAttribute(58, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(data.Description));
                                                    __builder11.AddAttribute<string>(59, "TextChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => data.Description = __value, data.Description))));
                                                    __builder11.AddAttribute(60, "TextExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>(() => data.Description));
                                                    __builder11.CloseComponent();
                                                    __builder11.AddMarkupContent(61, "\r\n                                                ");
                                                    __builder11.OpenComponent<ValidationMessage<string>>(62);
                                                    __builder11.AddAttribute(63, "For", RuntimeHelpers.TypeCheck<Expression<Func<string>>>(() => data.Description));
                                                    __builder11.CloseComponent();
                                                }));
                                                __builder10.CloseComponent();
                                                __builder10.AddMarkupContent(64, "\r\n                                        \r\n                                        ");
                                                __builder10.OpenComponent<DxFormLayoutItem>(65);
                                                __builder10.AddAttribute(66, "Caption", "Default Time Schedule");
                                                __builder10.AddAttribute(67, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                                                __builder10.AddAttribute(68, "Template", (RenderFragment<dynamic>)((context) => (__builder11) =>
                                                {
                                                    // The items come from the default set, with
                                                    // UniqueKey as the value and Description as the
                                                    // text. While _defaultSet is null the combo has no
                                                    // data, and DefaultTimeSchedule keeps the value
                                                    // Create gave it.
                                                    __builder11.OpenComponent<DxComboBox<TimeSchedule, Guid>>(69);
                                                    // The default schedule can only be picked from the
                                                    // first time schedule set.
                                                    __builder11.AddAttribute(70, "Data", RuntimeHelpers.TypeCheck<IEnumerable<TimeSchedule>>(_defaultSet?.TimeSchedules));
                                                    __builder11.AddAttribute(71, "TextFieldName", "Description");
                                                    __builder11.AddAttribute(72, "ValueFieldName", "UniqueKey");
                                                    __builder11.AddAttribute(73, "Value", RuntimeHelpers.TypeCheck<Guid>(data.DefaultTimeSchedule));
                                                    // A new choice changes data.DefaultTimeSchedule,
                                                    // which every item row receives on the next render,
                                                    // so the rows follow the default the user picks.
                                                    __builder11.AddAttribute(74, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<Guid>>(EventCallback.Factory.Create<Guid>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => data.DefaultTimeSchedule = __value, data.DefaultTimeSchedule))));
                                                    __builder11.AddAttribute(75, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<Guid>>>(() => data.DefaultTimeSchedule));
                                                    __builder11.CloseComponent();
                                                    __builder11.AddMarkupContent(76, "\r\n                                                ");
                                                    __builder11.OpenComponent<ValidationMessage<Guid>>(77);
                                                    __builder11.AddAttribute(78, "For", RuntimeHelpers.TypeCheck<Expression<Func<Guid>>>(() => data.DefaultTimeSchedule));
                                                    __builder11.CloseComponent();
                                                }));
                                                __builder10.CloseComponent();
                                                __builder10.AddMarkupContent(79, "\r\n\r\n                                        ");
                                                __builder10.OpenComponent<DxFormLayoutItem>(80);
                                                __builder10.AddAttribute(81, "Caption", "Security Level");
                                                // The layout uses twelve columns, so a ColSpanMd of
                                                // 12 fills the row at medium widths and above.
                                                // Security Level and Escort Requirement use 6 each,
                                                // so they share one row.
                                                __builder10.AddAttribute(82, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(6));
                                                __builder10.AddAttribute(83, "Template", (RenderFragment<dynamic>)((context) => (__builder11) =>
                                                {
                                                    // Shows the Key of each pair as its text and stores
                                                    // the Value in data.SecurityLevel. A level the user
                                                    // has no right to assign is never offered.
                                                    __builder11.OpenComponent<DxComboBox<KeyValuePair<string, SecurityLevel>, SecurityLevel>>(84);
                                                    // Holds only the security levels the current user is
                                                    // allowed to assign, as built in Show().
                                                    __builder11.AddAttribute(85, "Data", RuntimeHelpers.TypeCheck<IEnumerable<KeyValuePair<string, SecurityLevel>>>(_securityLevelLookup));
                                                    __builder11.AddAttribute(86, "TextFieldName", "Key");
                                                    __builder11.AddAttribute(87, "ValueFieldName", "Value");
                                                    __builder11.AddAttribute(88, "Value", RuntimeHelpers.TypeCheck<SecurityLevel>(data.SecurityLevel));
                                                    __builder11.AddAttribute(89, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<SecurityLevel>>(EventCallback.Factory.Create<SecurityLevel>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => data.SecurityLevel = __value, data.SecurityLevel))));
                                                    __builder11.AddAttribute(90, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<SecurityLevel>>>(() => data.SecurityLevel));
                                                    __builder11.CloseComponent();
                                                    __builder11.AddMarkupContent(91, "\r\n                                                ");
                                                    __builder11.OpenComponent<ValidationMessage<SecurityLevel>>(92);
                                                    __builder11.AddAttribute(93, "For", RuntimeHelpers.TypeCheck<Expression<Func<SecurityLevel>>>(() => data.SecurityLevel));
                                                    __builder11.CloseComponent();
                                                }));
                                                __builder10.CloseComponent();
                                                __builder10.AddMarkupContent(94, "\r\n                                        ");
                                                __builder10.OpenComponent<DxFormLayoutItem>(95);
                                                __builder10.AddAttribute(96, "Caption", "Escort Requirement");
                                                __builder10.AddAttribute(97, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(6));
                                                __builder10.AddAttribute(98, "Template", (RenderFragment<dynamic>)((context) => (__builder11) =>
                                                {
                                                    // Shows the labels of _escortLookup and stores the
                                                    // matching Escort value in data.Escort.
                                                    __builder11.OpenComponent<DxComboBox<KeyValuePair<string, Escort>, Escort>>(99);
                                                    __builder11.AddAttribute(100, "Data", RuntimeHelpers.TypeCheck<IEnumerable<KeyValuePair<string, Escort>>>(_escortLookup));
                                                    __builder11.AddAttribute(101, "TextFieldName", "Key");
                                                    __builder11.AddAttribute(102, "ValueFieldName", "Value");
                                                    __builder11.AddAttribute(103, "Value", RuntimeHelpers.TypeCheck<Escort>(data.Escort));
                                                    __builder11.AddAttribute(104, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<Escort>>(EventCallback.Factory.Create<Escort>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => data.Escort = __value, data.Escort))));
                                                    __builder11.AddAttribute(105, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<Escort>>>(() => data.Escort));
                                                    __builder11.CloseComponent();
                                                    __builder11.AddMarkupContent(106, "\r\n                                                ");
                                                    __builder11.OpenComponent<ValidationMessage<Escort>>(107);
                                                    __builder11.AddAttribute(108, "For", RuntimeHelpers.TypeCheck<Expression<Func<Escort>>>(() => data.Escort));
                                                    __builder11.CloseComponent();
                                                }));
                                                __builder10.CloseComponent();
                                                __builder10.AddMarkupContent(109, "\r\n                                        ");
                                                // The header holds the Time Frame title and the
                                                // Enable checkbox. Items holds the Activation and
                                                // Deactivation pickers that the checkbox gates.
                                                __builder10.OpenComponent<DxFormLayoutGroup>(110);
                                                __builder10.AddAttribute(111, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                                                __builder10.AddAttribute(112, "HeaderTemplate", (RenderFragment)((__builder11) =>
                                                {
                                                    __builder11.AddMarkupContent(113, "<div class=\"float-left w-25\">\r\n                                                    Time Frame\r\n                                                </div>\r\n                                                <div class=\"w-100\"></div>\r\n                                                ");
                                                    __builder11.OpenElement(114, "div");
                                                    __builder11.AddAttribute(115, "class", "float-right");
                                                    // Checked is read from _enableTimeFrame on each
                                                    // render, and changes come back through
                                                    // CheckedChanged, so the box and the field stay in
                                                    // step.
                                                    __builder11.OpenComponent<DxCheckBox<bool>>(116);
                                                    // The checkbox reports changes through
                                                    // EnableTimeFrameChanged rather than writing the
                                                    // field directly.
                                                    __builder11.AddAttribute(117, "CheckedChanged", RuntimeHelpers.TypeCheck<EventCallback<bool>>(EventCallback.Factory.Create<bool>(this, p => EnableTimeFrameChanged(p))));
                                                    __builder11.AddAttribute(118, "LabelPosition", RuntimeHelpers.TypeCheck<LabelPosition>(LabelPosition.Right));
                                                    __builder11.AddAttribute(119, "Checked", RuntimeHelpers.TypeCheck<bool>(_enableTimeFrame));
                                                    __builder11.AddAttribute(120, "CheckedExpression", RuntimeHelpers.TypeCheck<Expression<Func<bool>>>(() => _enableTimeFrame));
                                                    __builder11.AddAttribute(121, "ChildContent", (RenderFragment)(__builder12 =>
                                                    {
                                                        __builder12.AddContent(122, "Enable");
                                                    }));
                                                    __builder11.CloseComponent();
                                                    __builder11.CloseElement();
                                                }));
                                                __builder10.AddAttribute(123, "Items", (RenderFragment)(__builder11 =>
                                                {
                                                    __builder11.OpenComponent<DxFormLayoutItem>(124);
                                                    __builder11.AddAttribute(125, "Caption", "Activation");
                                                    __builder11.AddAttribute(126, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(6));
                                                    __builder11.AddAttribute(127, "ChildContent", (RenderFragment<dynamic>)(context => (__builder12) =>
                                                    {
                                                        __builder12.OpenComponent<DxDateEdit<DateTime?>>(128);
                                                        // The date pickers are editable only while the time
                                                        // frame is enabled.
                                                        __builder12.AddAttribute(129, "Enabled", RuntimeHelpers.TypeCheck<bool>(_enableTimeFrame));
                                                        __builder12.AddAttribute(130, "Date", RuntimeHelpers.TypeCheck<DateTime?>(data.Activation));
                                                        __builder12.AddAttribute(131, "DateChanged", RuntimeHelpers.TypeCheck<EventCallback<DateTime?>>(EventCallback.Factory.Create<DateTime?>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => data.Activation = __value, data.Activation))));
                                                        __builder12.AddAttribute(132, "DateExpression", RuntimeHelpers.TypeCheck<Expression<Func<DateTime?>>>(() => data.Activation));
                                                        __builder12.CloseComponent();
                                                        __builder12.AddMarkupContent(133, "\r\n                                                    ");
                                                        __builder12.OpenComponent<ValidationMessage<DateTime?>>(134);
                                                        __builder12.AddAttribute(135, "For", RuntimeHelpers.TypeCheck<Expression<Func<DateTime?>>>(() => data.Activation));
                                                        __builder12.CloseComponent();
                                                    }));
                                                    __builder11.CloseComponent();
                                                    __builder11.AddMarkupContent(136, "\r\n                                                ");
                                                    __builder11.OpenComponent<DxFormLayoutItem>(137);
                                                    __builder11.AddAttribute(138, "Caption", "Deactivation");
                                                    __builder11.AddAttribute(139, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(6));
                                                    __builder11.AddAttribute(140, "ChildContent", (RenderFragment<dynamic>)((context) => (__builder12) =>
                                                    {
                                                        // Gated and bound the same way as Activation, but on
                                                        // data.Deactivation.
                                                        __builder12.OpenComponent<DxDateEdit<DateTime?>>(141);
                                                        __builder12.AddAttribute(142, "Enabled", RuntimeHelpers.TypeCheck<bool>(_enableTimeFrame));
                                                        __builder12.AddAttribute(143, "Date", RuntimeHelpers.TypeCheck<DateTime?>(data.Deactivation));
                                                        __builder12.AddAttribute(144, "DateChanged", RuntimeHelpers.TypeCheck<EventCallback<DateTime?>>(EventCallback.Factory.Create<DateTime?>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => data.Deactivation = __value, data.Deactivation))));
                                                        __builder12.AddAttribute(145, "DateExpression", RuntimeHelpers.TypeCheck<Expression<Func<DateTime?>>>(() => data.Deactivation));
                                                        __builder12.CloseComponent();
                                                        __builder12.AddMarkupContent(146, "\r\n                                                    ");
                                                        __builder12.OpenComponent<ValidationMessage<DateTime?>>(147);
                                                        __builder12.AddAttribute(148, "For", RuntimeHelpers.TypeCheck<Expression<Func<DateTime?>>>(() => data.Deactivation));
                                                        __builder12.CloseComponent();
                                                    }));
                                                    __builder11.CloseComponent();
                                                }));
                                                __builder10.CloseComponent();
                                            }));
                                            __builder9.CloseComponent();
                                        }));
                                        __builder8.CloseComponent();
                                        __builder8.AddMarkupContent(149, "\r\n                                ");
                                        __builder8.OpenComponent<BSStepperNext>(150);
                                        __builder8.CloseComponent();
                                    }));
                                    __builder7.CloseComponent();
                                }));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(151, "\r\n                        ");
                                __builder6.OpenComponent<BSStepperLine>(152);
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(153, "\r\n                        ");
                                __builder6.OpenComponent<BSStepper>(154);
                                __builder6.AddAttribute(155, "ChildContent", (RenderFragment)(__builder7 =>
                                {
                                    __builder7.OpenComponent<BSStepperLabel>(156);
                                    __builder7.AddAttribute(157, "ChildContent", (RenderFragment)(__builder8 => { __builder8.AddContent(158, "Items"); }));
                                    __builder7.CloseComponent();
                                    __builder7.AddMarkupContent(159, "\r\n                            ");
                                    __builder7.OpenComponent<BSStepperContent>(160);
                                    __builder7.AddAttribute(161, "ChildContent", (RenderFragment)(__builder8 =>
                                    {
                                        __builder8.OpenComponent<BSCard>(162);
                                        __builder8.AddAttribute(163, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CardClass));
                                        __builder8.AddAttribute(164, "ChildContent", (RenderFragment)(__builder9 =>
                                        {
                                            // Search text reaches the component in two ways:
                                            // through OnSearch and through the
                                            // SearchCriteriaChanged binding. Both set
                                            // _searchCriteria and return to the first page.
                                            __builder9.OpenComponent<FilterCard>(165);
                                            __builder9.AddAttribute(166, "SearchMessage", "Filter:");
                                            __builder9.AddAttribute(167, "Placeholder", "Enter text to filter");
                                            __builder9.AddAttribute<string>(168, "OnSearch", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, OnSearch)));
                                            __builder9.AddAttribute(169, "SearchCriteria", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_searchCriteria));
                                            // The page reset keeps the index in range. For
                                            // example, with 60 rows at size 25 on page index 2, a
                                            // search that leaves 10 rows would skip 50 and show
                                            // nothing. An empty page also hides both pagers, so
                                            // there would be no way back.
                                            __builder9.AddAttribute<string>(170, "SearchCriteriaChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => { _searchCriteria = __value; _activePageIndex = 0; }, _searchCriteria))));
                                            __builder9.AddAttribute(171, "ChildContent", (RenderFragment)(__builder10 =>
                                            {
                                                __builder10.OpenComponent<FilterCardItem>(172);
                                                __builder10.AddAttribute(173, "Description", "Special:");
                                                __builder10.AddAttribute(174, "ChildContent", (RenderFragment)(__builder11 =>
                                                {
                                                    // Shows the Value of each _specialFilters pair as
                                                    // text and stores its Key, the number that
                                                    // ApplySpecialFilters tests.
                                                    __builder11.OpenComponent<DxComboBox<KeyValuePair<int, string>, int>>(175);
                                                    __builder11.AddAttribute(176, "Data", RuntimeHelpers.TypeCheck<IEnumerable<KeyValuePair<int, string>>>(_specialFilters));
                                                    __builder11.AddAttribute(177, "TextFieldName", "Value");
                                                    __builder11.AddAttribute(178, "ValueFieldName", "Key");
                                                    __builder11.AddAttribute(179, "Value", RuntimeHelpers.TypeCheck<int>(_specialFilter));
                                                    // The special filter, the controller filter, the
                                                    // search text and the page size all reset the page
                                                    // index to 0 when they change, for the reason given
                                                    // at the search binding.
                                                    __builder11.AddAttribute(180, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<int>>(EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => { _specialFilter = __value; _activePageIndex = 0; }, _specialFilter))));
                                                    __builder11.AddAttribute(181, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<int>>>(() => _specialFilter));
                                                    __builder11.CloseComponent();
                                                }));
                                                __builder10.CloseComponent();
                                                __builder10.AddMarkupContent(182, "\r\n                                        ");
                                                __builder10.OpenComponent<FilterCardItem>(183);
                                                __builder10.AddAttribute(184, "Description", "Controllers:");
                                                __builder10.AddAttribute(185, "ChildContent", (RenderFragment)(__builder11 =>
                                                {
                                                    // The Key of the chosen entry becomes
                                                    // _parentController. Null shows every row, and a
                                                    // Guid keeps only the rows whose ParentKey equals
                                                    // it.
                                                    __builder11.OpenComponent<DxComboBox<KeyValuePair<Guid?, string>, Guid?>>(186);
                                                    __builder11.AddAttribute(187, "Data", RuntimeHelpers.TypeCheck<IEnumerable<KeyValuePair<Guid?, string>>>(_parentControllers));
                                                    __builder11.AddAttribute(188, "TextFieldName", "Value");
                                                    __builder11.AddAttribute(189, "ValueFieldName", "Key");
                                                    __builder11.AddAttribute(190, "Value", RuntimeHelpers.TypeCheck<Guid?>(_parentController));
                                                    __builder11.AddAttribute(191, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<Guid?>>(EventCallback.Factory.Create<Guid?>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => { _parentController = __value; _activePageIndex = 0; }, _parentController))));
                                                    __builder11.AddAttribute(192, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<Guid?>>>(() => _parentController));
                                                    __builder11.CloseComponent();
                                                }));
                                                __builder10.CloseComponent();
                                            }));
                                            __builder9.CloseComponent();
                                            __builder9.AddMarkupContent(193, "\r\n\r\n                                    ");
                                            __builder9.OpenElement(194, "div");
                                            __builder9.AddAttribute(195, "class", "mb-3 px-3");
                                            // The pager and table appear only when the current
                                            // page has rows.
                                            if (AvailableItemsPaged?.Any() == true)
                                            {
                                                // Counts every row that passes the same three
                                                // filters, without paging, so the pager knows the
                                                // total. These conditions must stay identical to
                                                // AvailableItemsPaged, or the page count will not
                                                // match the rows shown.
                                                int recordCount = _availableItems.Where(ApplySpecialFilters).Where(p =>
                                                {
                                                    if (_parentController.HasValue)
                                                    {
                                                        return p.ParentKey == _parentController;
                                                    }

                                                    return true;
                                                }).Where(p => string.IsNullOrEmpty(_searchCriteria) || p.Address.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase) || p.Description.Contains(_searchCriteria, StringComparison.OrdinalIgnoreCase)).Count();

                                                __builder9.OpenElement(196, "div");
                                                __builder9.AddAttribute(197, "class", "float-left");
                                                // The upper pager. Its page count comes from
                                                // recordCount, which ignores paging, while the rows
                                                // below come from AvailableItemsPaged.
                                                __builder9.OpenComponent<DxPager>(198);
                                                // Integer ceiling division. For example, 51 matching
                                                // rows at size 25 gives (51 + 24) / 25 = 3 pages,
                                                // and 50 rows gives 2.
                                                __builder9.AddAttribute(199, "PageCount", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(((recordCount + (_pageSize - 1)) / _pageSize)));
                                                // Zero-based, matching the Skip in
                                                // AvailableItemsPaged. Index 0 shows the first
                                                // _pageSize matching rows.
                                                __builder9.AddAttribute(200, "ActivePageIndex", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(_activePageIndex));
                                                __builder9.AddAttribute<int>(201, "ActivePageIndexChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<int>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _activePageIndex = __value, _activePageIndex))));
                                                __builder9.CloseComponent();
                                                __builder9.CloseElement();
                                                __builder9.AddMarkupContent(202, "\r\n                                            ");
                                                __builder9.OpenElement(203, "div");
                                                __builder9.AddAttribute(204, "class", "float-right");
                                                __builder9.OpenElement(205, "div");
                                                __builder9.AddAttribute(206, "class", "form-group form-inline");
                                                __builder9.OpenComponent<BSLabel>(207);
                                                __builder9.AddAttribute(208, "Class", "mr-2");
                                                __builder9.AddAttribute(209, "ChildContent", (RenderFragment)(__builder10 =>
                                                {
                                                    __builder10.AddContent(210, "Page Size:");
                                                }));
                                                __builder9.CloseComponent();
                                                __builder9.AddMarkupContent(211, "\r\n                                                    ");
                                                // A new size also returns to page 0. For example,
                                                // page index 3 at size 10 shows rows 31 to 40;
                                                // switching to size 100 without the reset would skip
                                                // 300 rows.
                                                __builder9.OpenComponent<DxComboBox<int, int>>(212);
                                                __builder9.AddAttribute(213, "Data", RuntimeHelpers.TypeCheck<IEnumerable<int>>(_pageSizes));
                                                __builder9.AddAttribute(214, "Value", RuntimeHelpers.TypeCheck<int>(_pageSize));
                                                __builder9.AddAttribute(215, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<int>>(EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => { _pageSize = __value; _activePageIndex = 0; }, _pageSize))));
                                                __builder9.AddAttribute(216, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<int>>>(() => _pageSize));
                                                __builder9.CloseComponent();
                                                __builder9.CloseElement();
                                                __builder9.CloseElement();
                                                // A table with four header columns. Its body renders
                                                // one AvailableItemTableRow for each item on the
                                                // current page.
                                                __builder9.OpenComponent<BSTable>(217);
                                                __builder9.AddAttribute(218, "Class", "search-result");
                                                __builder9.AddAttribute(219, "ChildContent", (RenderFragment)(__builder10 =>
                                                {
                                                    __builder10.OpenComponent<BSTableHead>(220);
                                                    __builder10.AddAttribute(221, "ChildContent", (RenderFragment)(__builder11 =>
                                                    {
                                                        __builder11.OpenComponent<BSTableRow>(222);
                                                        __builder11.AddAttribute(223, "ChildContent", (RenderFragment)(__builder12 =>
                                                        {
                                                            __builder12.OpenComponent<BSTableHeadCell>(224);
                                                            __builder12.AddAttribute(225, "scope", "col");
                                                            __builder12.AddAttribute(226, "ChildContent", (RenderFragment)(__builder13 =>
                                                            {
                                                                __builder13.AddContent(227, "Assigned");
                                                            }));
                                                            __builder12.CloseComponent();
                                                            __builder12.AddMarkupContent(228, "\r\n                                                        ");
                                                            __builder12.OpenComponent<BSTableHeadCell>(229);
                                                            __builder12.AddAttribute(230, "scope", "col");
                                                            __builder12.AddAttribute(231, "ChildContent", (RenderFragment)(__builder13 =>
                                                            {
                                                                __builder13.AddContent(232, "Address");
                                                            }));
                                                            __builder12.CloseComponent();
                                                            __builder12.AddMarkupContent(233, "\r\n                                                        ");
                                                            __builder12.OpenComponent<BSTableHeadCell>(234);
                                                            __builder12.AddAttribute(235, "scope", "col");
                                                            __builder12.AddAttribute(236, "ChildContent", (RenderFragment)(__builder13 =>
                                                            {
                                                                __builder13.AddContent(237, "Description");
                                                            }));
                                                            __builder12.CloseComponent();
                                                            __builder12.AddMarkupContent(238, "\r\n                                                        ");
                                                            __builder12.OpenComponent<BSTableHeadCell>(239);
                                                            __builder12.AddAttribute(240, "scope", "col");
                                                            __builder12.AddAttribute(241, "ChildContent", (RenderFragment)(__builder13 =>
                                                            {
                                                                __builder13.AddContent(242, "Time Schedule / Floor Group");
                                                            }));
                                                            __builder12.CloseComponent();
                                                        }));
                                                        __builder11.CloseComponent();
                                                    }));
                                                    __builder10.CloseComponent();
                                                    __builder10.AddMarkupContent(243, "\r\n                                                ");
                                                    // Each read of AvailableItemsPaged runs the whole
                                                    // query again over _availableItems. The Any test
                                                    // above and the loop below therefore filter the rows
                                                    // afresh, using the current field values.
                                                    __builder10.OpenComponent<BSTableBody>(244);
                                                    __builder10.AddAttribute(245, "ChildContent", (RenderFragment)(__builder11 =>
                                                    {
                                                        // One row component per item on the current page.
                                                        // Each row receives the default schedule, every set
                                                        // and all floor group lists, so it can offer a
                                                        // schedule or a floor group.
                                                        foreach (var item in AvailableItemsPaged)
                                                        {
                                                            __builder11.OpenComponent<AvailableItemTableRow>(246);
                                                            // Passes the item object itself. Save later reads
                                                            // State, IsDefault, TimeScheduleKey and
                                                            // FloorGroupKey from these same objects in
                                                            // _availableItems.
                                                            __builder11.AddAttribute(247, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Flex.Client.DataObjects.Hardware.AccessLevelGroupAvailableItem>(item));
                                                            // The default schedule is passed as a nullable value
                                                            // to match the row parameter.
                                                            __builder11.AddAttribute(248, "DefaultTimeSchedule", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Guid?>(new Guid?(data.DefaultTimeSchedule)));
                                                            __builder11.AddAttribute(249, "DefaultSet", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Flex.Client.DataObjects.Hardware.TimeScheduleSet>(_defaultSet));
                                                            __builder11.AddAttribute(250, "TimeSchedules", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Dictionary<Guid, TimeScheduleSet>>(_timeSchedules));
                                                            __builder11.AddAttribute(251, "MercuryFloorGroups", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IEnumerable<FloorGroup>>(_floorGroupsMercury));
                                                            __builder11.AddAttribute(252, "TkeFloorGroups", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IEnumerable<ThyssenKrupp.FloorGroup>>(_floorGroupsTke));
                                                            __builder11.AddAttribute(253, "KoneFloorGroups", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IEnumerable<Kone.FloorGroup>>(_floorGroupsKone));
                                                            __builder11.CloseComponent();
                                                        }
                                                    }));
                                                    __builder10.CloseComponent();
                                                }));
                                                __builder9.CloseComponent();
                                                __builder9.OpenElement(254, "div");
                                                __builder9.AddAttribute(255, "class", "float-left");
                                                // The lower pager repeats the upper one below the
                                                // table, so a long page can be turned without
                                                // scrolling back up.
                                                __builder9.OpenComponent<DxPager>(256);
                                                // Same page count as the upper pager. Both pagers
                                                // and both size boxes bind the same fields, so they
                                                // stay in step.
                                                __builder9.AddAttribute(257, "PageCount", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(((recordCount + (_pageSize - 1)) / _pageSize)));
                                                __builder9.AddAttribute(258, "ActivePageIndex", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(_activePageIndex));
                                                __builder9.AddAttribute<int>(259, "ActivePageIndexChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<int>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _activePageIndex = __value, _activePageIndex))));
                                                __builder9.CloseComponent();
                                                __builder9.CloseElement();
                                                __builder9.AddMarkupContent(260, "\r\n                                            ");
                                                __builder9.OpenElement(261, "div");
                                                __builder9.AddAttribute(262, "class", "float-right");
                                                __builder9.OpenElement(263, "div");
                                                __builder9.AddAttribute(264, "class", "form-group form-inline");
                                                __builder9.OpenComponent<BSLabel>(265);
                                                __builder9.AddAttribute(266, "Class", "mr-2");
                                                __builder9.AddAttribute(267, "ChildContent", (RenderFragment)(__builder10 =>
                                                {
                                                    __builder10.AddContent(268, "Page Size:");
                                                }));
                                                __builder9.CloseComponent();
                                                __builder9.AddMarkupContent(269, "\r\n                                                    ");
                                                // The lower size box binds the same _pageSize and
                                                // applies the same reset to page 0 as the upper one.
                                                __builder9.OpenComponent<DxComboBox<int, int>>(270);
                                                __builder9.AddAttribute(271, "Data", RuntimeHelpers.TypeCheck<IEnumerable<int>>(_pageSizes));
                                                __builder9.AddAttribute(272, "Value", RuntimeHelpers.TypeCheck<int>(_pageSize));
                                                __builder9.AddAttribute(273, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<int>>(EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => { _pageSize = __value; _activePageIndex = 0; }, _pageSize))));
                                                __builder9.AddAttribute(274, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<int>>>(() => _pageSize));
                                                __builder9.CloseComponent();
                                                __builder9.CloseElement();
                                                __builder9.CloseElement();
                                            }
                                            else if (!string.IsNullOrEmpty(_searchCriteria))
                                            {
                                                // Shown only when the page is empty and search text
                                                // is set. A page emptied only by the special or
                                                // controller filter shows neither rows nor this
                                                // message.
                                                __builder9.OpenComponent<NoSearchResults>(275);
                                                __builder9.AddAttribute(276, "SearchCriteria", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_searchCriteria));
                                                __builder9.CloseComponent();
                                            }

                                            __builder9.CloseElement();
                                        }));
                                        __builder8.CloseComponent();
                                        __builder8.AddMarkupContent(277, "\r\n                                ");
                                        // Lets the user go back to the Information step. Values
                                        // entered there are kept, because they live in data.
                                        __builder8.OpenComponent<BSStepperPrevious>(278);
                                        __builder8.CloseComponent();
                                    }));
                                    __builder7.CloseComponent();
                                }));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(279, "\r\n                        ");
                                __builder6.OpenComponent<BSStepperLine>(280);
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(281, "\r\n\r\n                    ");
                            __builder5.OpenComponent<BSStepperSelectedContent>(282);
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }));
                    // Keeps the form instance that Save validates and clears.
                    __builder3.AddComponentReferenceCapture(283, (__value) => editContext = (Shared.FormlessEditContext)__value);
                    __builder3.CloseComponent();
                }
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(284, "\r\n\r\n    ");
            __builder2.OpenComponent<BSModalFooter>(285);
            __builder2.AddAttribute(286, "ChildContent", (RenderFragment)(__builder3 =>
            {
                // Hides the modal without saving. data stays as it is until the next Show replaces
                // it.
                __builder3.OpenComponent<BSButton>(287);
                __builder3.AddAttribute(288, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::BlazorStrap.Color>(global::BlazorStrap.Color.Tertiary));
                __builder3.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(289, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Modal.Hide())));
                __builder3.AddAttribute(290, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddContent(291, "Close");
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(292, "\r\n        ");
                // Add is always clickable, so Save itself must reject invalid input before
                // anything is posted.
                __builder3.OpenComponent<BSButton>(293);
                __builder3.AddAttribute(294, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::BlazorStrap.Color>(global::BlazorStrap.Color.Secondary));
                // Add runs Save, which validates before posting.
                __builder3.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(295, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Save())));
                __builder3.AddAttribute(296, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddContent(297, "Add");
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        // Modal is set during rendering, so Show can only open the dialog once the component has
        // rendered at least once.
        __builder.AddComponentReferenceCapture(298, (__value) => Modal = (BlazorStrap.BSModal)__value);
        __builder.CloseComponent();
    }

    /// <summary>
    /// Only the flag changes here. Dates already entered are not cleared when the box is unchecked.
    /// </summary>
    private void EnableTimeFrameChanged(bool value)
    {
        // The EventCallback that calls this has the component as its receiver, so Blazor renders
        // again afterwards and the date pickers change their Enabled state at once.
        _enableTimeFrame = value;
    }

    /// <summary>
    /// Takes the text from the filter card. The paged list reads _searchCriteria on the next
    /// render.
    /// </summary>
    private Task OnSearch(string search)
	{
		_searchCriteria = search;
		// Returns to the first page, so the new filter is shown from its start.
		_activePageIndex = 0;

		// Nothing is awaited; the completed task only satisfies the EventCallback<string>
		// signature.
		return Task.CompletedTask;
	}

    /// <summary>
    /// Validates, builds Items from the rows marked Insert, posts the whole model, then handles one
    /// of three outcomes: success, server validation failure, or any other failure.
    /// </summary>
    private async Task Save()
    {
        // Client-side validation runs first, so nothing is posted while a field is invalid. No
        // loading state is started on this path.
        if (!editContext.Validate())
        {
            Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", SweetAlertIcon.Warning);
            return;
        }

        // Starts loading before the post. Each of the three branches below falls through to the
        // LoadingFinished at the end of the method.
        LoadState.LoadingStarted();

        // Only rows whose State is Insert are sent, so rows the operator never touched stay out of
        // the request. A Mercury elevator row sends its floor group and no time schedule. Any
        // other row sends its time schedule, unless IsDefault is set, in which case it sends null.
        // For example, a door with IsDefault true is posted with both keys null, and a door with
        // IsDefault false keeps its TimeScheduleKey.
        data.Items = _availableItems.Where(p => p.State == EditState.Insert)
                                    .Select(p => new AccessLevelGroupAddItem
                                    {
                                        UniqueKey = p.UniqueKey,
                                        TimeScheduleKey = p.IsMercuryElevator ? null : p.IsDefault ? null : p.TimeScheduleKey,
                                        FloorGroupKey = p.IsMercuryElevator ? p.FloorGroupKey : null
                                    });

        // The whole model, including the Items built above, goes to the server in one request.
        JSendResponse response = await HttpClient.PostJSendAsync("/api/v2/hardware/accesslevel/group", data);

        // A success shows a toast, raises AccessLevelAdded and navigates to the new level, in that
        // order.
        if (response.IsSuccess())
        {
            // The success toast has no body text, only its title.
            Mixins.DisplayToast("Access level added successfully", null, SweetAlertIcon.Success);

            // The edit context is cleared after a successful add.
            editContext = null;

            // The parent is told about the new level before navigation leaves this page.
            await AccessLevelAdded.InvokeAsync(data);

            // Opens the new access level using the short form of the model's UniqueKey.
            NavigationManager.NavigateTo($"/accesslevels/{data.UniqueKey.ToShortGuid()}", false, false);
        }
        else if (response.HasFailedValidation())
        {
            // Server-side validation failures are attached to the form fields so each one shows
            // beside its input.
            serverSideValidator.DisplayErrors(response);
            // The same toast as for a failed client-side check, so both kinds of invalid input
            // look alike to the operator.
            Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", SweetAlertIcon.Warning);
        }
        else
        {
            // Any other failure shows the response as an error dialog and leaves the form as it
            // is, so the operator can try again.
            Mixins.DisplayError(response);
        }

        // Reached on every branch after the post, so the loading indicator always stops.
        LoadState.LoadingFinished();
    }

    /// <summary>
    /// Opens the dialog and reloads everything for a fresh entry. Each call rebuilds the security
    /// level choices, the schedule data, the floor group lists, the items and the model, so it can
    /// be called again after the dialog closes.
    /// </summary>
    public async Task Show()
    {
        // Clearing data hides the form until loading has finished, so a previous entry is never
        // shown while the new one loads. The time frame is switched off again for each new level.
        _enableTimeFrame = false;
        data             = null;

        // The modal opens before loading starts, so the Loading component inside it can show
        // progress.
        Modal.Show();

        // All loading runs inside StartTaskAsync. The task argument carries the progress counters
        // set below, and the lambda calls LoadingFinished itself once data is built.
        await LoadState.StartTaskAsync(async task =>
        {
            // The starting maximum of 5 covers the license, the user info, the time schedule sets,
            // the Mercury floor groups and the available items. Each licensed elevator source
            // below raises both the maximum and the value by one, so the bar still ends full.
            task.ProgressMax = 5;
            // Progress starts at zero on every Show, even when an earlier Show left it full.
            task.ProgressValue = 0;

            // Render before the first await so the dialog shows the progress bar instead of an
            // empty body.
            await InvokeAsync(StateHasChanged);

            // Retrieved on each Show. A null result is reported below but does not stop loading.
            _license = await LicenseProvider.Retrieve<DRARAVANFusion>();
            
            if(_license == null)
            {
                // The dialog cannot be closed by Escape, by a cancel button or by clicking
                // outside. Loading still continues afterwards, and _license stays null, so the
                // license checks below are false.
                Mixins.DisplayError(null, "Unable to retrieve license information.</br>Please refresh licensing in DRARAVAN Fusion", p =>
                {
                    p.AllowEscapeKey = false;
                    p.ShowCancelButton = false;
                    p.AllowOutsideClick = false;
                });
            }

            // Progress is 1 of at least 5 once the license step is done, whether or not a license
            // was found.
            task.ProgressValue += 1;

            // Read before the rights checks below, which index it by UserRights values.
            _userInfo                    = await Storage.Retrieve<UserInfo>(false);
            // Progress is now 2.
            task.ProgressValue += 1;

            // For example, a user holding only the Low and High rights gets Low then High, and the
            // new level starts at Low.
            List<KeyValuePair<string, SecurityLevel>> lookup = new();

            // Each right the user holds adds one selectable level. The order of these checks
            // matters, because the first entry added becomes the default security level of the new
            // access level.
            if (_userInfo[UserRights.AssignAxsLvl].AsBool())
            {
                lookup.Add(new KeyValuePair<string, SecurityLevel>("Normal", SecurityLevel.Normal));
            }

            if (_userInfo[UserRights.AssignAxsLvl_Low].AsBool())
            {
                lookup.Add(new KeyValuePair<string, SecurityLevel>("Low", SecurityLevel.Low));
            }

            if (_userInfo[UserRights.AssignAxsLvl_Medium].AsBool())
            {
                lookup.Add(new KeyValuePair<string, SecurityLevel>("Medium", SecurityLevel.Medium));
            }

            if (_userInfo[UserRights.AssignAxsLvl_High].AsBool())
            {
                lookup.Add(new KeyValuePair<string, SecurityLevel>("High", SecurityLevel.High));
            }

            // The four custom levels follow the named ones, in the same pattern and in their
            // numbered order.
            if (_userInfo[UserRights.AssignAxsLvl_Custom1].AsBool())
            {
                lookup.Add(new KeyValuePair<string, SecurityLevel>("Custom 1", SecurityLevel.Custom1));
            }

            if (_userInfo[UserRights.AssignAxsLvl_Custom2].AsBool())
            {
                lookup.Add(new KeyValuePair<string, SecurityLevel>("Custom 2", SecurityLevel.Custom2));
            }

            if (_userInfo[UserRights.AssignAxsLvl_Custom3].AsBool())
            {
                lookup.Add(new KeyValuePair<string, SecurityLevel>("Custom 3", SecurityLevel.Custom3));
            }

            if (_userInfo[UserRights.AssignAxsLvl_Custom4].AsBool())
            {
                lookup.Add(new KeyValuePair<string, SecurityLevel>("Custom 4", SecurityLevel.Custom4));
            }

            // Stored as an array for the security level combo. It is rebuilt on each Show, so a
            // change in rights applies the next time the dialog opens.
            _securityLevelLookup = lookup.ToArray();

            // The same array feeds both _defaultSet and _timeSchedules, so the default set is
            // always one of the dictionary's values.
            TimeScheduleSet[] sets = await Storage.Retrieve<TimeScheduleSet[]>(false);
            // FirstOrDefault yields null when storage returns no sets.
            _defaultSet = sets.FirstOrDefault();

            // Time schedule sets are keyed by UniqueKey for the item rows. ToDictionary throws if
            // two sets share a key.
            _timeSchedules = sets.ToDictionary(p => p.UniqueKey);

            // Progress is now 3.
            task.ProgressValue += 1;

            JSendResponse response;

            // These floor groups are requested on every Show, with no license check, unlike the
            // two optional lists below.
            response = await HttpClient.GetJsendAsync("api/v2/hardware/mercury/floorgroups");
            // When the request fails, the previous Mercury floor groups are kept. On the first
            // show that is an empty array.
            if (response.IsSuccess())
            {
                // The deserialized array replaces the previous list whole.
                _floorGroupsMercury = response.Deserialize<FloorGroup[]>();
            }

            // Progress is now 4, before either optional request.
            task.ProgressValue += 1;
            // Thyssenkrupp floor groups are fetched only when the license enables them. Otherwise
            // _floorGroupsTke stays an empty array.
            if (_license?["Thyssenkrupp"]?.AsBool == true)
            {
                // The maximum is raised before the request and the value after it, so the bar
                // stays below full while the request runs. With both flags on, the maximum goes 5,
                // 6, 7 and the value ends at 7.
                task.ProgressMax += 1;
                response = await HttpClient.GetJsendAsync("api/v2/hardware/thyssenkrupp/floorgroups");
                if (response.IsSuccess())
                {
                    _floorGroupsTke = response.Deserialize<ThyssenKrupp.FloorGroup[]>();
                }
                task.ProgressValue += 1;
            }

            // Kone floor groups are fetched only when the license enables them. Otherwise
            // _floorGroupsKone stays an empty array.
            if(_license?["KoneDops"]?.AsBool == true)
            {
                // Follows the same rise-then-advance order as the block above, so the two optional
                // blocks work alike whichever of them runs.
                task.ProgressMax += 1;
                response = await HttpClient.GetJsendAsync("api/v2/hardware/kone/floorgroups");
                if (response.IsSuccess())
                {
                    _floorGroupsKone = response.Deserialize<Kone.FloorGroup[]>();
                }
                task.ProgressValue += 1;
            }

            // The last request. data is still null here, so the form and its rows never render
            // while floor groups or items are still loading.
            response = await HttpClient.GetJsendAsync("/api/v2/hardware/accesslevel/group/items");

            // When the request fails, the rows already loaded stay in place.
            if (response.IsSuccess())
            {
                // A null payload is replaced by an empty array, so the filter chains and the Count
                // never see null.
                _availableItems = response.Deserialize<AccessLevelGroupAvailableItem[]>() ?? Array.Empty<AccessLevelGroupAvailableItem>();
            }

            // Progress now equals the maximum: 5 with no optional sources, 6 with one, 7 with
            // both.
            task.ProgressValue += 1;

            // The new model starts with the first permitted security level, which is Normal when
            // that right is held.
            data = CreateAccessLevelGroup.Create(_securityLevelLookup.First().Value);

            // With no set, the combo has no choices and the rows get a null DefaultSet; the model
            // keeps the default schedule that Create gave it.
            if(_defaultSet != null)
            {
                // The default time schedule is the first schedule of the first set returned from
                // storage. When no set exists the value is left as Create set it.
                data.DefaultTimeSchedule = _defaultSet.TimeSchedules.First().UniqueKey;
            }

            // Ends loading inside the task, just before the render after the task shows the form.
            LoadState.LoadingFinished();
        });

        // Render again after the task so the form appears once data is set.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Maps the Special combo value to a row test. The numbers must match the keys in
    /// _specialFilters, and any key not listed here shows every row. Filter 4 keeps doors whose
    /// time schedule set differs from the default set, or doors that have no schedule and are not
    /// marked default. Filter 6 keeps doors whose State is None, which means they are still
    /// unassigned in this dialog.
    /// </summary>
    private bool ApplySpecialFilters(AccessLevelGroupAvailableItem item) => _specialFilter switch
    {
        2 => item.Type.EndsWith(":Door"),
        3 => item.Type.EndsWith(":Elevator"),
        4 => (item.TimeScheduleSetKey != _defaultSet?.UniqueKey || item.TimeScheduleKey is null && item.IsDefault is false) && item.Type.EndsWith(":Door"),
        5 => item.FloorGroupKey is null && item.IsMercuryElevator,
        6 => item.Type.EndsWith(":Door") && item.State == EditState.None,
        7 => item.CanAssign == true,
        _ => true
    };
}
