/*
 * Renders a modal wizard that creates a new credential for the cardholder in Details and posts it
 * to the API. Show opens the modal, loads lookup lists from storage caching, and builds or takes
 * the Credential being edited. The step builders bind every input directly to that one data
 * object. Save validates it, posts it, assigns any chosen access level groups and notifies the
 * parent through DataChanged. License features and operator rights, read once in
 * OnInitializedAsync, decide which optional fields and the enrollment step appear.
 */
using BlazorStrap;
using Blazored.FluentValidation;
using CurrieTechnologies.Razor.SweetAlert2;
using DevExpress.Blazor;
using Flex.API.DataObjects;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Assa;
using Flex.Client.DataObjects.Hardware.Schindler;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Programming;
using Flex.Client.DataObjects.Programming.Enumerations;
using Flex.Client.DataObjects.Responses;
using Flex.Client.DataObjects.Settings;
using Flex.Client.DataObjects.Validation;
using AccessLevelGroup = Flex.Client.DataObjects.Hardware.AccessLevelGroup;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Flurl;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;

namespace Flex.Client.Components.Cardholders
{
	/// <summary>
	/// Derives from LoadableComponent, whose LoadState is started and finished around every storage
	/// read and API call, and whose LoadStateProvider feeds the Loading overlay inside the modal.
	/// </summary>
	[Authorize]
	public class AddCredential : LoadableComponent
	{
		/// <summary>
		/// Feature entries are looked up by key; the checks in this class treat a null entry or a
		/// value of 0 or less as not licensed.
		/// </summary>
		[CascadingParameter]
		public Flex.Common.License.DRARAVANFusion License { get; set; }

		/// <summary>
		/// Information about the logged in operator.
		/// </summary>
		[CascadingParameter]
		private UserInfo UserInfo { get; set; }

		[Inject]
		private IStorageCaching Storage { get; set; }

		[Inject]
		private IAlertMixins Mixins { get; set; }

		[Inject]
		private ILogger<AddCredential> Logger { get; set; }

		[Inject]
		private HttpClient HttpClient { get; set; }

		/// <summary>
		/// Captured from the render tree in BuildRenderTree and null until the first render
		/// completes, so Show and the close buttons depend on it being set.
		/// </summary>
		BSModal Modal { get; set; }

		[Parameter]
		public DetailResult Details { get; set; }

		[Parameter]
		public EventCallback<DetailResult> DataChanged { get; set; }

		/// <summary>
		/// Both are captured in BuildBody. Save uses editContext to run client validation and
		/// serverSideValidator to show field errors returned by the API.
		/// </summary>
		private FormlessEditContext editContext;
		private ServerSideValidator serverSideValidator;

		/// <summary>
		/// We only want to enable some features if they were chosen when the system was purchased and licensed.
		/// </summary>
		private bool showSchindlerMasterGroup = false,
					 showAssaCardFormats = false;

		/// <summary>
		/// Groups ticked in the access level list. Each Show resets it to an empty list, and the
		/// groups are sent in a separate request after the credential is created.
		/// </summary>
		private IEnumerable<AccessLevelGroup> accessLevelGroupsToAdd = null;
		/// <summary>
		/// Phone number typed on the enrollment step; only OnSyncCheck reads it, and it is not
		/// stored on the credential.
		/// </summary>
		private string phoneText = "";
		/// <summary>
		/// The single model every input binds to. Show replaces it, and a successful Save replaces
		/// it again with the server's copy.
		/// </summary>
		private Credential data = new Credential();

		// Used to support the search feature.
		private string Filter = string.Empty;

		// Drop down lists sources
		private Flex.API.DataObjects.CredentialType SelectedCredentialType
		{
			// Maps the stored card type id to its settings entry and falls back to the first
			// configured type when no id matches, so the combo box has a selection once settings
			// are loaded.
			get => settings?.CredentialTypes.FirstOrDefault(p => p.UniqueId == data.CardType) ?? settings?.CredentialTypes.First();
			set
			{
				data.CardType = value.UniqueId;
				// Re-renders because the disabled reason field and the card type column width both
				// depend on CardType.
				InvokeAsync(StateHasChanged);
			}
		}
		private Flex.API.DataObjects.DisabledReason SelectedDisabledReason
		{
			// Uses the same lookup as the card type: the key match first, otherwise the first
			// configured disabled reason.
			get => settings?.DisableReasons.FirstOrDefault(p => p.UniqueKey == data.DisabledReason) ?? settings?.DisableReasons.First();
			set
			{
				data.DisabledReason = value.UniqueKey;
			}
		}

		public AssaCardFormat SelectedAssaCredentialFormat
		{
			// A missing or non-positive format id selects the placeholder entry, which has Id 0 or
			// is described as None. Otherwise the entry with the matching id is used, or null if
			// that id is not in the list.
			get => data?.AssaCredentialFormat == null || data.AssaCredentialFormat <= 0 ? assaCardFormats?.FirstOrDefault(p => p.Id == 0 || p.Description=="None") : assaCardFormats?.FirstOrDefault(p => p.Id == data.AssaCredentialFormat);
			set
			{
				if (data == null) return;
				// Picking a format overwrites the facility code with that format's default, so a
				// code typed earlier is lost. For example, a format with a default of 10 sets the
				// code to 10, and clearing the selection sets both values to 0.
				data.AssaCredentialFormat = value?.Id ?? 0;
				data.AssaFacilityCode = value?.DefaultFacilityCode ?? 0;
			}
		}
		public HostBasedMacro SelectedHostBasedMacro
		{
			// Same placeholder rule as the card format; Show keeps the Id 0 entry in
			// hostBasedMacros so this fallback can find it.
			get => data?.HostBasedMacro == null || data.HostBasedMacro <= 0 ? hostBasedMacros?.FirstOrDefault(p => p.Id == 0 || p.Description == "None") : hostBasedMacros?.FirstOrDefault(p => p.Id == data.HostBasedMacro);
			set
			{
				if (data == null) return;
				data.HostBasedMacro = value?.Id ?? 0;
			}
		}
		/// <summary>
		/// Lookup lists filled by Show from storage caching; they stay null until the modal is
		/// first shown.
		/// </summary>
		private AssaCardFormat[] assaCardFormats;
		private SchindlerMasterGroup[] schindlerMasterGroups;
		private HostBasedMacro[] hostBasedMacros;
		private Settings settings;

		/// <summary>
		/// Column span for each option toggle; 4 on the 12-column medium layout gives three toggles
		/// per row.
		/// </summary>
		const int FlagsColumnSpan = 4;
		const string CardClass = "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow";
		/// <summary>
		/// Value format of a datetime-local input, including seconds; AddDateTimeInput uses it both
		/// to format and to parse.
		/// </summary>
		const string DateTimeInputFormat = "yyyy-MM-ddTHH:mm:ss";
		/// <summary>
		/// _accessLevelGroups holds every group from storage. _filteredAccessLevelGroups is a
		/// deferred query over it, restricted to assignable groups and the search text, and it is
		/// what the list box shows.
		/// </summary>
		private AccessLevelGroup[] _accessLevelGroups;
		private IEnumerable<AccessLevelGroup> _filteredAccessLevelGroups;

		/// <summary>
		/// Sequence numbers are fixed literals per call site so Blazor's diffing can match frames
		/// between renders. The helpers below open regions so each one can restart its numbering at
		/// 0.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<BSModal>(0);
			builder.AddAttribute(1, "Class", "modal-partial-full");
			// Backdrop clicks are ignored, so the modal closes only through the header, the Close
			// button, or a successful save.
			builder.AddAttribute(2, "IgnoreClickOnBackdrop", true);
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(modal =>
			{
				modal.OpenComponent<Loading>(4);
				modal.AddAttribute(5, "LoadStateProvider", LoadStateProvider);
				modal.CloseComponent();

				modal.OpenComponent<BSModalHeader>(6);
				modal.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Modal.Hide()));
				modal.AddAttribute(8, "ChildContent", (RenderFragment)(header => header.AddMarkupContent(9, "<i class=\"fad fa-id-card mr-2\"></i> Add a Credential")));
				modal.CloseComponent();

				modal.OpenComponent<BSModalBody>(10);
				modal.AddAttribute(11, "ChildContent", (RenderFragment)BuildBody);
				modal.CloseComponent();

				modal.OpenComponent<BSModalFooter>(12);
				modal.AddAttribute(13, "ChildContent", (RenderFragment)(footer =>
				{
					footer.OpenComponent<BSButton>(14);
					footer.AddAttribute(15, "Color", BlazorStrap.Color.Danger);
					footer.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Modal.Hide()));
					footer.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Close")));
					footer.CloseComponent();

					footer.OpenComponent<BSButton>(19);
					footer.AddAttribute(20, "Color", BlazorStrap.Color.Success);
					// Save runs through an EventCallback, so the component re-renders after it
					// completes.
					footer.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
					footer.AddAttribute(22, "ChildContent", (RenderFragment)(text => text.AddContent(23, "Save Changes")));
					footer.CloseComponent();
				}));
				modal.CloseComponent();
			}));
			// Stores the modal instance that Show, Save and the close handlers call.
			builder.AddComponentReferenceCapture(24, value => Modal = (BSModal)value);
			builder.CloseComponent();
		}

		/// <summary>
		/// Wraps the stepper in an edit context over data, with FluentValidation rules on the
		/// client and a server-side validator that Save fills with API errors.
		/// </summary>
		private void BuildBody(RenderTreeBuilder body)
		{
			body.OpenComponent<FormlessEditContext>(0);
			body.AddAttribute(1, "Model", data);
			body.AddAttribute(2, "TreeShakeValidation", true);
			body.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
			{
				form.OpenComponent<FluentValidationValidator>(4);
				form.CloseComponent();

				form.OpenComponent<ServerSideValidator>(5);
				form.AddComponentReferenceCapture(6, value => serverSideValidator = (ServerSideValidator)value);
				form.CloseComponent();

				form.OpenComponent<BSStepperGroup>(7);
				form.AddAttribute(8, "ChildContent", (RenderFragment)(group =>
				{
					group.OpenComponent<BSStepperList>(9);
					group.AddAttribute(10, "ChildContent", (RenderFragment)BuildSteps);
					group.CloseComponent();

					// Cascades EditMode = true to whichever step content is selected.
					group.OpenComponent<CascadingValue<bool>>(11);
					group.AddAttribute(12, "Value", true);
					group.AddAttribute(13, "Name", "EditMode");
					group.AddAttribute(14, "ChildContent", (RenderFragment)(selected =>
					{
						selected.OpenComponent<BSStepperSelectedContent>(15);
						selected.CloseComponent();
					}));
					group.CloseComponent();
				}));
				form.CloseComponent();
			}));
			// Captures the edit context whose Validate and ValidationMessages Save relies on.
			body.AddComponentReferenceCapture(16, value => editContext = (FormlessEditContext)value);
			body.CloseComponent();
		}

		/// <summary>
		/// Sequences 0 and 1 stay reserved for the enrollment step and its line, so the remaining
		/// steps keep the same numbers whether or not that step is shown.
		/// </summary>
		private void BuildSteps(RenderTreeBuilder steps)
		{
			if (ShowEnrollment)
			{
				AddStep(steps, 0, "Credential Enrollment", FormLayout(BuildEnrollmentLayout), showPrevious: false, showNext: true);
				steps.OpenComponent<BSStepperLine>(1);
				steps.CloseComponent();
			}

			AddStep(steps, 2, "Information", FormLayout(BuildInformationLayout, "OrderingFix"), showPrevious: false, showNext: true);
			steps.OpenComponent<BSStepperLine>(3);
			steps.CloseComponent();

			AddStep(steps, 4, "Activation", FormLayout(BuildActivationLayout), showPrevious: true, showNext: true);
			steps.OpenComponent<BSStepperLine>(5);
			steps.CloseComponent();

			AddStep(steps, 6, "Options", FormLayout(BuildOptionsLayout), showPrevious: true, showNext: true);
			steps.OpenComponent<BSStepperLine>(7);
			steps.CloseComponent();

			AddStep(steps, 8, "Programming", FormLayout(BuildProgrammingLayout), showPrevious: true, showNext: true);
			steps.OpenComponent<BSStepperLine>(9);
			steps.CloseComponent();

			// The last step has no Next button; saving happens through the footer.
			AddStep(steps, 10, "Access Levels", BuildAccessLevelsCard, showPrevious: true, showNext: false);
		}

		/// <summary>
		/// On the enrollment step the operator enters the cardholder's phone number, and
		/// OnSyncCheck fetches the credential number for it. The fail and success icons show the
		/// outcome of the last check.
		/// </summary>
		private void BuildEnrollmentLayout(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "card w-100");
			builder.AddAttribute(2, "style", "flex-direction: row;background: inherit;");
			builder.AddMarkupContent(3, "<i class=\"fas fa-mobile-alt mr-2 fa-5x\"></i>");

			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "card-body");

			builder.OpenElement(6, "h5");
			builder.AddAttribute(7, "class", "card-title");
			builder.AddContent(8, "Cardholder: ");
			builder.AddContent(9, Details.Cardholder.LastName);
			builder.AddContent(10, " , ");
			builder.AddContent(11, Details.Cardholder.FirstName);
			builder.CloseElement();

			AddLayoutItem<DxFormLayoutItem>(builder, 12, "Cardholder Phone Number", null, item =>
			{
				item.OpenComponent<DxTextBox>(0);
				item.AddAttribute(1, "NullText", "no special characters");
				item.AddAttribute(2, "Text", phoneText);
				item.AddAttribute(3, "TextChanged", EventCallback.Factory.Create<string>(this, value => phoneText = value));
				item.AddAttribute(4, "TextExpression", (Expression<Func<string>>)(() => phoneText));
				item.CloseComponent();
			}, colSpanMd: 4, beginRow: true);

			AddLayoutItem<RightsFormItem>(builder, 13, null, UserRights.AllowWaveLynxEnrollment, item =>
			{
				item.OpenComponent<BSButton>(0);
				item.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSyncCheck));
				item.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(3, "synchronize #")));
				item.CloseComponent();
			}, colSpanMd: 2, beginRow: false);

			AddLayoutItem<RightsFormItem>(builder, 14, null, UserRights.AllowWaveLynxEnrollment, item =>
			{
				item.OpenElement(0, "i");
				item.AddAttribute(1, "class", "fas fa-window-close fa-1x");
				item.AddAttribute(2, "style", "color: red");
				// The icons are hidden through the hidden attribute rather than removed, and both
				// stay hidden until the first check runs.
				item.AddAttribute(3, "hidden", !ShowFailMark);
				item.AddContent(4, " No credential registered");
				item.CloseElement();

				item.OpenElement(5, "i");
				item.AddAttribute(6, "class", "fas fa-check-square fa-1x");
				item.AddAttribute(7, "style", "color: green");
				item.AddAttribute(8, "hidden", !ShowSuccessMark);
				item.AddContent(9, " Credential received");
				item.CloseElement();
			}, colSpanMd: 3, beginRow: false);

			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// CardModeFormat edits the card mode fields of data in insert mode. The second group holds
		/// the type, disabled reason, PIN and card-format fields.
		/// </summary>
		private void BuildInformationLayout(RenderTreeBuilder builder)
		{
			builder.OpenComponent<DxFormLayoutGroup>(0);
			builder.AddAttribute(1, "Decoration", FormLayoutGroupDecoration.None);
			builder.AddAttribute(2, "ChildContent", (RenderFragment)(group =>
			{
				group.OpenComponent<CardModeFormat>(3);
				group.AddAttribute(4, "Data", data);
				group.AddAttribute(5, "InsertMode", true);
				group.CloseComponent();
			}));
			builder.CloseComponent();

			builder.OpenComponent<DxFormLayoutGroup>(6);
			builder.AddAttribute(7, "Decoration", FormLayoutGroupDecoration.None);
			builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildCredentialTypeItems);
			builder.CloseComponent();
		}

		private void BuildCredentialTypeItems(RenderTreeBuilder builder)
		{
			// The disabled reason appears only for card type 3, which matches Save clearing it for
			// every other type.
			var showDisabledReason = data.CardType == 3;

			AddLayoutItem<RightsFormItem>(builder, 0, "Card Type", UserRights.CardField12,
				item => AddComboBox(item, 0, settings?.CredentialTypes, SelectedCredentialType, value => SelectedCredentialType = value, () => SelectedCredentialType),
				colSpanMd: showDisabledReason ? 6 : 12, beginRow: true);

			AddLayoutItem<RightsFormItem>(builder, 1, "Disabled Reason", UserRights.CardField13,
				item => AddComboBox(item, 0, settings?.DisableReasons, SelectedDisabledReason, value => SelectedDisabledReason = value, () => SelectedDisabledReason),
				colSpanMd: 6, visible: showDisabledReason);

			AddLayoutItem<RightsFormItem>(builder, 2, "PIN", UserRights.CardField4, item =>
			{
				item.OpenElement(0, "p");
				item.AddAttribute(1, "class", "w-100");
				item.OpenComponent<DxTextBox>(2);
				item.AddAttribute(3, "Text", data.PinCode);
				item.AddAttribute(4, "TextChanged", EventCallback.Factory.Create<string>(this, value => data.PinCode = value));
				item.AddAttribute(5, "TextExpression", (Expression<Func<string>>)(() => data.PinCode));
				item.CloseComponent();
				AddValidationMessage(item, 6, () => data.PinCode);
				item.CloseElement();
			});

			// The card-format fields appear only when the door license feature checked in
			// OnInitializedAsync is on.
			AddLayoutItem<DxFormLayoutItem>(builder, 3, "Assa Card Format", null,
				item => AddComboBox(item, 0, assaCardFormats, SelectedAssaCredentialFormat, value => SelectedAssaCredentialFormat = value, () => SelectedAssaCredentialFormat),
				colSpanMd: 6, beginRow: true, visible: showAssaCardFormats);

			// The upper bound comes from the selected format's MaxFacilityValue, or 0 when no
			// format is selected, which limits the field to 0.
			AddLayoutItem<DxFormLayoutItem>(builder, 4, "Assa Facility Code", null,
				item => AddSpinEdit(item, 0, data.AssaFacilityCode, value => data.AssaFacilityCode = value, () => data.AssaFacilityCode,
					minValue: 0, maxValue: SelectedAssaCredentialFormat?.MaxFacilityValue ?? 0),
				colSpanMd: 6, visible: showAssaCardFormats);
		}

		/// <summary>
		/// Holds the activation, deactivation, vacation and use-limit fields. The vacation date and
		/// days are read-only while vacation is off, and the use limit is read-only while set to
		/// Unlimited.
		/// </summary>
		private void BuildActivationLayout(RenderTreeBuilder builder)
		{
			AddLayoutItem<RightsFormItem>(builder, 0, "Activation", UserRights.CardField7,
				item => AddDateTimeInput(item, 0, data.Activation, value => data.Activation = value, () => data.Activation));

			AddLayoutItem<RightsFormItem>(builder, 1, "Deactivation", UserRights.CardField8,
				item => AddDateTimeInput(item, 0, data.Expiration, value => data.Expiration = value, () => data.Expiration));

			AddLayoutItem<RightsFormItem>(builder, 2, "Vacation", UserRights.CardField9, item =>
			{
				// The toggle handler re-renders, so the date and days fields pick up the new
				// read-only state.
				AddToggle<bool>(item, 0, "mr-2 mb-3 w-25", data.VacationEnabled, VacationEnabledChecked);
				item.OpenElement(1, "p");
				item.AddAttribute(2, "class", "w-100");
				item.OpenComponent<DxDateEdit<DateTime?>>(3);
				item.AddAttribute(4, "ReadOnly", !data.VacationEnabled);
				item.AddAttribute(5, "Date", data.VacationDate);
				item.AddAttribute(6, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => data.VacationDate = value));
				item.AddAttribute(7, "DateExpression", (Expression<Func<DateTime?>>)(() => data.VacationDate));
				item.CloseComponent();
				AddValidationMessage(item, 8, () => data.VacationDate);
				item.CloseElement();
			}, colSpanMd: 6, beginRow: true);

			// Shares the vacation right with the date field and has a lower bound of 0 but no
			// upper bound.
			AddLayoutItem<RightsFormItem>(builder, 3, "for (days)", UserRights.CardField9,
				item => AddNumberField(item, 0, data.VacationDuration, value => data.VacationDuration = value, () => data.VacationDuration,
					minValue: 0, readOnly: !data.VacationEnabled),
				colSpanMd: 6);

			AddLayoutItem<RightsFormItem>(builder, 4, "Use Limit", UserRights.CardField20, item =>
			{
				// On means Unlimited and makes the 0 to 255 number field read-only.
				AddToggle<bool>(item, 0, "mr-2 mb-3 w-25", data.UnlimitedUseLimit, UnlimitedUseLimitChanged, "Unlimited", "Manual");
				AddNumberField(item, 1, data.UseLimit, value => data.UseLimit = value, () => data.UseLimit,
					minValue: 0, maxValue: 255, readOnly: data.UnlimitedUseLimit);
			});
		}

		/// <summary>
		/// Option flags, each bound straight to a boolean on data and gated by its own card field
		/// right.
		/// </summary>
		private void BuildOptionsLayout(RenderTreeBuilder builder)
		{
			AddLayoutItem<RightsFormItem>(builder, 0, "Activate Card", UserRights.CardField15,
				item => AddToggle(item, 0, "w-100", data.Active, value => data.Active = value), colSpanMd: FlagsColumnSpan);
			AddLayoutItem<RightsFormItem>(builder, 1, "PIN Excempt", UserRights.CardField24,
				item => AddToggle(item, 0, "w-100", data.PinExempt, value => data.PinExempt = value), colSpanMd: FlagsColumnSpan);
			AddLayoutItem<RightsFormItem>(builder, 2, "VIP (APB Exempt)", UserRights.CardField17,
				item => AddToggle(item, 0, "w-100", data.Vip, value => data.Vip = value), colSpanMd: FlagsColumnSpan);
			AddLayoutItem<RightsFormItem>(builder, 3, "Don't Change Use Count", UserRights.CardField18,
				item => AddToggle(item, 0, "w-100", data.DontChangeUseCount, value => data.DontChangeUseCount = value), colSpanMd: FlagsColumnSpan);
			AddLayoutItem<RightsFormItem>(builder, 4, "Don't Change APB Location", UserRights.CardField19,
				item => AddToggle(item, 0, "w-100", data.DontChangeApbLocation, value => data.DontChangeApbLocation = value), colSpanMd: FlagsColumnSpan);
			AddLayoutItem<RightsFormItem>(builder, 5, "Always Download", UserRights.CardField30,
				item => AddToggle(item, 0, "w-100", data.AlwaysDownload, value => data.AlwaysDownload = value), colSpanMd: FlagsColumnSpan);
			AddLayoutItem<RightsFormItem>(builder, 6, "Auto Activate", UserRights.CardField27,
				item => AddToggle(item, 0, "w-100", data.AutoActivate, value => data.AutoActivate = value), colSpanMd: FlagsColumnSpan);
			AddLayoutItem<RightsFormItem>(builder, 7, "Auto Deactivate", UserRights.CardField28,
				item => AddToggle(item, 0, "w-100", data.AutoDeactivate, value => data.AutoDeactivate = value), colSpanMd: FlagsColumnSpan);
			AddLayoutItem<RightsFormItem>(builder, 8, "Time/Attendance", UserRights.CardField29,
				item => AddToggle(item, 0, "w-100", data.IsTimeAttendance, value => data.IsTimeAttendance = value), colSpanMd: FlagsColumnSpan);
			AddLayoutItem<RightsFormItem>(builder, 9, "ADA Mode", UserRights.CardField14,
				item => AddToggle(item, 0, "w-100", data.AdaMode, value => data.AdaMode = value), colSpanMd: FlagsColumnSpan);
			AddLayoutItem<RightsFormItem>(builder, 10, "1 Free APB Pass", UserRights.CardField16,
				item => AddToggle(item, 0, "w-100", data.OneFreeApbPass, value => data.OneFreeApbPass = value), colSpanMd: FlagsColumnSpan);

			// APB location has no bounds set here.
			AddLayoutItem<RightsFormItem>(builder, 11, "APB Location", UserRights.CardField11,
				item => AddNumberField(item, 0, data.ApbLocation, value => data.ApbLocation = value, () => data.ApbLocation),
				colSpanMd: FlagsColumnSpan);
		}

		/// <summary>
		/// Trigger codes 1 to 5 pass no right, so RightsFormItem gets no Right attribute for them.
		/// Codes 6 and 7 and the host macro use the CardField6 right.
		/// </summary>
		private void BuildProgrammingLayout(RenderTreeBuilder builder)
		{
			// Each trigger code accepts 0 to 255 and shows None while empty.
			AddLayoutItem<RightsFormItem>(builder, 0, "Trigger Code 1", null,
				item => AddNumberField(item, 0, data.TriggerCode1, value => data.TriggerCode1 = value, () => data.TriggerCode1, minValue: 0, maxValue: 255, nullText: "None"),
				colSpanMd: 4);
			AddLayoutItem<RightsFormItem>(builder, 1, "Trigger Code 2", null,
				item => AddNumberField(item, 0, data.TriggerCode2, value => data.TriggerCode2 = value, () => data.TriggerCode2, minValue: 0, maxValue: 255, nullText: "None"),
				colSpanMd: 4);
			AddLayoutItem<RightsFormItem>(builder, 2, "Trigger Code 3", null,
				item => AddNumberField(item, 0, data.TriggerCode3, value => data.TriggerCode3 = value, () => data.TriggerCode3, minValue: 0, maxValue: 255, nullText: "None"),
				colSpanMd: 4);
			AddLayoutItem<RightsFormItem>(builder, 3, "Trigger Code 4", null,
				item => AddNumberField(item, 0, data.TriggerCode4, value => data.TriggerCode4 = value, () => data.TriggerCode4, minValue: 0, maxValue: 255, nullText: "None"),
				colSpanMd: 4);
			AddLayoutItem<RightsFormItem>(builder, 4, "Trigger Code 5", null,
				item => AddNumberField(item, 0, data.TriggerCode5, value => data.TriggerCode5 = value, () => data.TriggerCode5, minValue: 0, maxValue: 255, nullText: "None"),
				colSpanMd: 4);
			AddLayoutItem<RightsFormItem>(builder, 5, "Trigger Code 6", UserRights.CardField6,
				item => AddNumberField(item, 0, data.TriggerCode6, value => data.TriggerCode6 = value, () => data.TriggerCode6, minValue: 0, maxValue: 255, nullText: "None"),
				colSpanMd: 4);
			AddLayoutItem<RightsFormItem>(builder, 6, "Trigger Code 7", UserRights.CardField6,
				item => AddNumberField(item, 0, data.TriggerCode7, value => data.TriggerCode7 = value, () => data.TriggerCode7, minValue: 0, maxValue: 255, nullText: "None"),
				colSpanMd: 4);

			AddLayoutItem<RightsFormItem>(builder, 7, "Host Macro", UserRights.CardField6,
				item => AddComboBox(item, 0, hostBasedMacros, SelectedHostBasedMacro, value => SelectedHostBasedMacro = value, () => SelectedHostBasedMacro),
				colSpanMd: 6);
		}

		/// <summary>
		/// Renders nothing until Show has loaded the groups, because the list reads
		/// _accessLevelGroups.
		/// </summary>
		private void BuildAccessLevelsCard(RenderTreeBuilder builder)
		{
			if (_accessLevelGroups != null)
			{
				builder.OpenComponent<DxTextBox>(0);
				builder.AddAttribute(1, "CssClass", "w-100 mt-2");
				builder.AddAttribute(2, "NullText", "Enter text to search");
				builder.AddAttribute(3, "Text", Filter);
				// OnTextChanged rebuilds the filtered query on each text change.
				builder.AddAttribute(4, "TextChanged", EventCallback.Factory.Create<string>(this, OnTextChanged));
				builder.AddAttribute(5, "TextExpression", (Expression<Func<string>>)(() => Filter));
				builder.CloseComponent();

				builder.OpenComponent<DxListBox<AccessLevelGroup, AccessLevelGroup>>(6);
				builder.AddAttribute(7, "style", "max-height: 232px");
				builder.AddAttribute(8, "CssClass", "mt-2");
				builder.AddAttribute(9, "TextFieldName", "Name");
				builder.AddAttribute(10, "ShowCheckboxes", true);
				// Multiple selection with checkboxes writes the ticked groups back to
				// accessLevelGroupsToAdd through ValuesChanged.
				builder.AddAttribute(11, "SelectionMode", ListBoxSelectionMode.Multiple);
				builder.AddAttribute(12, "ListRenderMode", ListRenderMode.Virtual);
				builder.AddAttribute(13, "Data", _filteredAccessLevelGroups);
				builder.AddAttribute(14, "Values", accessLevelGroupsToAdd);
				builder.AddAttribute(15, "ValuesChanged", EventCallback.Factory.Create<IEnumerable<AccessLevelGroup>>(this, values => accessLevelGroupsToAdd = values));
				builder.AddAttribute(16, "ValuesExpression", (Expression<Func<IEnumerable<AccessLevelGroup>>>)(() => accessLevelGroupsToAdd));
				builder.CloseComponent();
			}
		}

		/// <summary>
		/// Adds one stepper page with its label, a card holding the content and the navigation buttons.
		/// </summary>
		private static void AddStep(RenderTreeBuilder builder, int sequence, string label, RenderFragment cardContent, bool showPrevious, bool showNext)
		{
			// The region gives each step its own sequence space, so the fixed numbers inside do
			// not clash with sibling steps or lines.
			builder.OpenRegion(sequence);
			builder.OpenComponent<BSStepper>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(stepper =>
			{
				stepper.OpenComponent<BSStepperLabel>(2);
				stepper.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, label)));
				stepper.CloseComponent();

				stepper.OpenComponent<BSStepperContent>(5);
				stepper.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
				{
					content.OpenComponent<BSCard>(7);
					content.AddAttribute(8, "Class", CardClass);
					content.AddAttribute(9, "ChildContent", cardContent);
					content.CloseComponent();

					if (showPrevious)
					{
						content.OpenComponent<BSStepperPrevious>(10);
						content.CloseComponent();
					}

					if (showNext)
					{
						content.OpenComponent<BSStepperNext>(11);
						content.CloseComponent();
					}
				}));
				stepper.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseRegion();
		}

		/// <summary>
		/// Returns a fragment rather than rendering directly, so AddStep can place the form layout
		/// inside its card; the CSS class is added only when given.
		/// </summary>
		private static RenderFragment FormLayout(RenderFragment items, string cssClass = null) => layout =>
		{
			layout.OpenComponent<DxFormLayout>(0);
			if (cssClass != null)
			{
				layout.AddAttribute(1, "CssClass", cssClass);
			}
			layout.AddAttribute(2, "ChildContent", items);
			layout.CloseComponent();
		};

		/// <summary>
		/// Adds a form layout item; attributes left null keep the component's defaults.
		/// </summary>
		private static void AddLayoutItem<TItem>(RenderTreeBuilder builder, int sequence, string caption, UserRights? right, RenderFragment content,
			int? colSpanMd = null, bool? beginRow = null, bool? visible = null) where TItem : IComponent
		{
			// Optional attributes are added only when a value is given, so the item keeps its own
			// defaults; with no right, RightsFormItem receives no Right attribute.
			builder.OpenRegion(sequence);
			builder.OpenComponent<TItem>(0);
			if (caption != null)
			{
				builder.AddAttribute(1, "Caption", caption);
			}
			if (colSpanMd.HasValue)
			{
				builder.AddAttribute(2, "ColSpanMd", colSpanMd.Value);
			}
			if (beginRow.HasValue)
			{
				builder.AddAttribute(3, "BeginRow", beginRow.Value);
			}
			if (visible.HasValue)
			{
				builder.AddAttribute(4, "Visible", visible.Value);
			}
			if (right.HasValue)
			{
				builder.AddAttribute(5, "Right", right.Value);
			}
			// The template ignores its context argument and always renders the given content.
			builder.AddAttribute(6, "Template", (RenderFragment<object>)(context => content));
			builder.CloseComponent();
			builder.CloseRegion();
		}

		/// <summary>
		/// Combo boxes bind the item object itself as the value and display its Description
		/// property, so every list passed in needs a Description.
		/// </summary>
		private void AddComboBox<T>(RenderTreeBuilder builder, int sequence, IEnumerable<T> items, T value, Action<T> valueChanged, Expression<Func<T>> valueExpression)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<DxComboBox<T, T>>(0);
			builder.AddAttribute(1, "Data", items);
			builder.AddAttribute(2, "TextFieldName", "Description");
			builder.AddAttribute(3, "Value", value);
			// Creating the callback with this as the receiver re-renders the component after each
			// selection.
			builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
			builder.AddAttribute(5, "ValueExpression", valueExpression);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		/// <summary>
		/// Bounds, read-only state and null text are set only when given; the value is always bound
		/// together with its change callback and expression.
		/// </summary>
		private void AddSpinEdit(RenderTreeBuilder builder, int sequence, int? value, Action<int?> valueChanged, Expression<Func<int?>> valueExpression,
			int? minValue = null, int? maxValue = null, bool? readOnly = null, string nullText = null)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<DxSpinEdit<int?>>(0);
			if (readOnly.HasValue)
			{
				builder.AddAttribute(1, "ReadOnly", readOnly.Value);
			}
			if (minValue.HasValue)
			{
				builder.AddAttribute(2, "MinValue", minValue);
			}
			if (maxValue.HasValue)
			{
				builder.AddAttribute(3, "MaxValue", maxValue);
			}
			if (nullText != null)
			{
				builder.AddAttribute(4, "NullText", nullText);
			}
			builder.AddAttribute(5, "Value", value);
			builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
			builder.AddAttribute(7, "ValueExpression", valueExpression);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		/// <summary>
		/// Puts a spin edit and a validation message for the same expression inside a full-width
		/// paragraph.
		/// </summary>
		private void AddNumberField(RenderTreeBuilder builder, int sequence, int? value, Action<int?> valueChanged, Expression<Func<int?>> field,
			int? minValue = null, int? maxValue = null, bool? readOnly = null, string nullText = null)
		{
			builder.OpenRegion(sequence);
			builder.OpenElement(0, "p");
			builder.AddAttribute(1, "class", "w-100");
			AddSpinEdit(builder, 2, value, valueChanged, field, minValue, maxValue, readOnly, nullText);
			AddValidationMessage(builder, 3, field);
			builder.CloseElement();
			builder.CloseRegion();
		}

		private void AddDateTimeInput(RenderTreeBuilder builder, int sequence, DateTime? value, Action<DateTime?> valueChanged, Expression<Func<DateTime?>> field)
		{
			builder.OpenRegion(sequence);
			builder.OpenElement(0, "p");
			builder.AddAttribute(1, "class", "w-100");
			builder.OpenElement(2, "input");
			builder.AddAttribute(3, "type", "datetime-local");
			// The value is written in the invariant culture with DateTimeInputFormat, the form the
			// browser's datetime-local input reads.
			builder.AddAttribute(4, "value", BindConverter.FormatValue(value, DateTimeInputFormat, CultureInfo.InvariantCulture));
			// CreateBinder parses the changed text back with the same format and culture before
			// calling valueChanged.
			builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder(this, valueChanged, value, DateTimeInputFormat, CultureInfo.InvariantCulture));
			// Marks value as the attribute the onchange binder updates, so the renderer keeps the
			// element's value in step with the bound field.
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			AddValidationMessage(builder, 6, field);
			builder.CloseElement();
			builder.CloseRegion();
		}

		/// <summary>
		/// The change handler is passed through as given, and the on and off labels are added only
		/// when supplied.
		/// </summary>
		private static void AddToggle<T>(RenderTreeBuilder builder, int sequence, string cssClass, T value, Action<T> valueChanged, string onText = null, string offText = null)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<Toggle<T>>(0);
			builder.AddAttribute(1, "Class", cssClass);
			builder.AddAttribute(2, "Value", value);
			builder.AddAttribute(3, "ValueChanged", valueChanged);
			if (onText != null)
			{
				builder.AddAttribute(4, "OnText", onText);
			}
			if (offText != null)
			{
				builder.AddAttribute(5, "OffText", offText);
			}
			builder.CloseComponent();
			builder.CloseRegion();
		}

		/// <summary>
		/// Shows the messages the edit context holds for the field the expression points at,
		/// whether they come from the client or the server validator.
		/// </summary>
		private static void AddValidationMessage<T>(RenderTreeBuilder builder, int sequence, Expression<Func<T>> field)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<ValidationMessage<T>>(0);
			builder.AddAttribute(1, "For", field);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		/// <summary>
		/// Reads the license features once. A feature counts as on only when it is present with a
		/// value above 0.
		/// </summary>
		protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();

            var assaFeature = License["DoorsASSA"];
            var schindlerFeature = License["Schindler"];

            showAssaCardFormats = assaFeature is not null && assaFeature.AsInt32 > 0;
            showSchindlerMasterGroup = schindlerFeature is not null && schindlerFeature.AsInt32 > 0;

            // Enrollment needs both the operator right and the license feature; see
            // GetEnrollmentStatus.
            ShowEnrollment = GetEnrollmentStatus();
        }

        /// <summary>
        /// Outcome marks for the enrollment check; both stay false until OnSyncCheck runs.
        /// </summary>
        private bool ShowSuccessMark { get; set; }
		private bool ShowFailMark { get; set; }
		/// <summary>
		/// Opens the modal for a new or given credential. Modal must already be captured, so this
		/// can only be called after the first render.
		/// </summary>
		public async Task Show(Credential credential = null)
		{
			// Showing the modal first lets the loading overlay appear while the storage reads run.
			Modal.Show();
			LoadState.LoadingStarted();



			// Fetch card types, disabled reasons, and access levels 
			assaCardFormats = await Storage.Retrieve<AssaCardFormat[]>();
			schindlerMasterGroups = await Storage.Retrieve<SchindlerMasterGroup[]>();

			var storedMacros = await Storage.Retrieve<HostBasedMacro[]>();
			// Keeps only credential macros plus the Id 0 entry that SelectedHostBasedMacro falls
			// back to.
			hostBasedMacros = storedMacros.Where(h => h.Type == HostBasedMacroType.Credential || h.Id == 0).ToArray();
			settings = await Storage.Retrieve<Settings>();

			_accessLevelGroups = await Storage.Retrieve<AccessLevelGroup[]>();
			// This is a deferred query, so it runs again each time the list box enumerates it.
			_filteredAccessLevelGroups = _accessLevelGroups.Where(p => p.CanAssign == true);
			// Clears selections from an earlier opening so Save starts from none.
			accessLevelGroupsToAdd = new List<AccessLevelGroup>();

			// Credential.Create needs settings, so this line stays after settings is loaded; a
			// credential passed in is edited as it is.
			data = credential ?? Credential.Create(settings, Details.Cardholder);

			LoadState.LoadingFinished();
		}

		/// <summary>
		/// Runs client validation, asks for any confirmations, creates the credential, assigns the
		/// ticked groups, reloads the groups the server holds for the credential, then closes the
		/// modal and notifies the parent.
		/// </summary>
		private async Task Save()
		{
			// Always validate ensure any data entered is correct - api is our ultimate authority though.
			if (!editContext.Validate())
			{
				// Each failing message is logged before the generic toast, so the log keeps the
				// details the toast leaves out.
				foreach (var message in editContext.ValidationMessages)
				{
					Logger.LogWarning("AddCredential validation message: " + message);
				}
				Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", icon: SweetAlertIcon.Warning);
				return;
			}

			// An empty selection needs explicit confirmation. The result value is compared with
			// the string true, so No or dismissing the dialog cancels the save.
			if (!accessLevelGroupsToAdd.Any())
			{
				var swalResult = await Mixins.Service.FireAsync(new SweetAlertOptions
				{
					Title = "You have not assigned any access levels.",
					Text = "Add the credential without access levels?",
					Icon = SweetAlertIcon.Question,
					ShowCancelButton = true,
					ConfirmButtonText = "Yes",
					CancelButtonText = "No"
				});

				if (swalResult.Value != "true")
				{
					return;
				}
			}

			// The operator's answer to the default-groups prompt is sent as the
			// addDefaultAccessLevels query value, and it also decides whether the groups are
			// reloaded afterwards.
			var refreshDetailsAccessLevelGroups = await ApplyExistingDefaultAccessLevelGroups();

			LoadState.LoadingStarted();

			// The disabled reason is only sent for credential type 3.
			var result = $"/api/v2/cardholder/{Details.Cardholder.UniqueKey}/credential"
						.SetQueryParam("addDefaultAccessLevels", refreshDetailsAccessLevelGroups, NullValueHandling.Remove);

			// Clears the disabled reason for every type other than 3, so a value chosen before
			// switching types is not sent.
			if (data.CardType is not 3)
			{
				data.DisabledReason = null;
			}

			// The response decides the path: success, a field validation failure, or any other
			// error.
			var jsend = await HttpClient.PostJSendAsync(result.ToString(), data);

			if (jsend.IsSuccess())
			{
				// The server's copy replaces data, so its UniqueKey is known for the group
				// requests that follow.
				data = jsend.Deserialize<Credential>();
				// The credential is added to the parent's details before the group steps run, so
				// it stays there even if they fail.
				Details.Credentials.Insert(0, data);

				if (accessLevelGroupsToAdd.Any())
				{
					// Groups are sent by UniqueKey in a separate request after the credential
					// exists, so a failure here leaves the credential created without those
					// groups.
					jsend = await HttpClient.PutJSendAsync($"/api/v2/credential/{data.UniqueKey}/accesslevel/groups", accessLevelGroupsToAdd.Select(p => p.UniqueKey));
					if (jsend.IsSuccess())
					{
						refreshDetailsAccessLevelGroups = true;
					}
					else if (jsend.HasFailedValidation())
					{
						// The NoMultipleProfileAdds error gets its own dialog; other validation
						// errors are shown on the form fields.
						if (jsend.Deserialize<ValidationError[]>().Any(p => p.Field == "NoMultipleProfileAdds"))
						{
							await Mixins.Service.FireAsync(new SweetAlertOptions
							{
								Text = "Only one Profile per card per interface is allowed. Please make sure only one Profile is selected.",
								Icon = SweetAlertIcon.Warning,
								ShowCancelButton = false,
								ConfirmButtonText = "OK",
							});
						}
						else
						{
							serverSideValidator.DisplayErrors(jsend);
							Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", icon: SweetAlertIcon.Warning);
						}
					}
				}

				// This is true either because the operator accepted the default groups or because
				// the assignment succeeded.
				if (refreshDetailsAccessLevelGroups)
				{
					jsend = await HttpClient.GetJsendAsync($"/api/v2/credential/{data.UniqueKey}/accesslevel/groups");
					if (jsend.IsSuccess())
					{
						var accessLevelGroups = jsend.Deserialize<IEnumerable<AccessLevelGroup>>();
						// Stores the server's group list under the new credential's key. UniqueKey
						// is cast from a nullable Guid, so the server response must set it.
						Details.AccessLevelGroups.Add((Guid)data.UniqueKey, accessLevelGroups.ToList());
					}
				}

				LoadState.LoadingFinished();

				// After a successful create, the modal closes and DataChanged fires even when the
				// group assignment failed.
				Modal.Hide();

				await DataChanged.InvokeAsync(Details);
			}
			else if (jsend.HasFailedValidation())
			{
				serverSideValidator.DisplayErrors(jsend);
				Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly \r\n " + jsend.Message, icon: SweetAlertIcon.Warning);
				LoadState.LoadingFinished();
			}
			else
			{
				// Any other failure is shown as an error, and the modal stays open with the
				// entered data.
				Mixins.DisplayError(jsend);
				LoadState.LoadingFinished();
			}
		}

		/// <summary>
		/// Check for default access level groups, if they exist ask if they should be applied to the new credential.
		/// 
		/// Note : We need to refresh the details object server-side to ensure access level groups are refreshed.
		/// </summary>
		private async Task<bool> ApplyExistingDefaultAccessLevelGroups()
		{
			// Returns true only when the cardholder's groups carry at least one default access
			// level and the operator confirms; a failed request or a No answer gives false.
			var result = false;

			var getUrl = $"/api/v2/cardholder/{Details.Cardholder.UniqueKey}/memberOfDefaultAccessLevelGroups";
			var getJSend = await HttpClient.GetJsendAsync(getUrl);
			if (getJSend.IsSuccess())
			{
				// The response maps ids to lists of groups; an entry with an empty list does not
				// count.
				if (getJSend.Deserialize<Dictionary<Guid, IEnumerable<AccessLevelGroup>>>().Any(p => p.Value.Any()))
				{
					var swalResult = await Mixins.Service.FireAsync(new SweetAlertOptions
					{
						Title = "1 or more default access levels exist for these groups",
						Text = "Apply default access levels?",
						Icon = SweetAlertIcon.Question,
						ShowCancelButton = true,
						ConfirmButtonText = "Yes",
						CancelButtonText = "No"
					});

					result = swalResult.Value == "true";
				}
			}

			return result;
		}

		/// <summary>
		/// Looks up the credential issued to the entered phone number and copies it into data.
		/// </summary>
		public async Task OnSyncCheck()
		{
			LoadState.LoadingStarted();

			// An empty phone number shows the fail mark without sending a request.
			if (!string.IsNullOrEmpty(phoneText))
			{
				var jsend = await HttpClient.GetJsendAsync("/api/v2/acremobile/confirm/phone/" + phoneText);
				if (jsend.IsSuccess())
				{
					var credentialConfirm = jsend.Deserialize<Flex.Client.DataObjects.Integrations.Acre.CredentialConfirm>();
					// The returned value becomes both the card number and the hot stamp, and the
					// facility code and mode are set to zero.
					data.CardNumber = credentialConfirm.Credential;
					data.HotStamp = credentialConfirm.Credential;
					data.FacilityCode = 0;
					data.Mode = 0;
					ShowSuccessMark = true;
					ShowFailMark = false;
				}
				else
				{
					// Any unsuccessful response shows the fail mark and leaves data unchanged.
					ShowFailMark = true;
					ShowSuccessMark = false;
				}
			}
			else
			{
				ShowFailMark = true;
				ShowSuccessMark = false;
			}

			// Runs as an EventCallback from the button, so the marks render after this method
			// returns.
			LoadState.LoadingFinished();
		}
		private bool ShowEnrollment { get; set; }

		private bool GetEnrollmentStatus()
		{
			// A missing right entry counts as not granted.
			var operatorHasErnollementRights = UserInfo[UserRights.AllowWaveLynxEnrollment]?.AsBool() ?? false;
			var licenseHasEnrollment = License["WaveLynxCredentials"] is not null && License["WaveLynxCredentials"].AsInt32 > 0;

			return operatorHasErnollementRights && licenseHasEnrollment;
		}
		/// <summary>
		/// Search is case-insensitive over Name and Description and never shows groups that cannot
		/// be assigned. Empty text restores the full assignable list; for example, lob matches a
		/// group named Lobby.
		/// </summary>
		public void OnTextChanged(string text)
		{
			Filter = text;
			if (string.IsNullOrEmpty(text))
			{
				_filteredAccessLevelGroups = _accessLevelGroups.Where(p => p.CanAssign == true);
			}
			else
			{
				_filteredAccessLevelGroups = _accessLevelGroups.Where(p => p.CanAssign == true && (p.Name.Contains(text, StringComparison.OrdinalIgnoreCase) || p.Description.Contains(text, StringComparison.OrdinalIgnoreCase)));
			}
			InvokeAsync(StateHasChanged);
		}
		/// <summary>
		/// Re-renders so the use-limit field follows the toggle's read-only state.
		/// </summary>
		private void UnlimitedUseLimitChanged(bool value)
		{
			data.UnlimitedUseLimit = value;
			InvokeAsync(StateHasChanged);
		}

		/// <summary>
		/// Re-renders so the vacation date and days fields switch between editable and read-only.
		/// </summary>
		private void VacationEnabledChecked(bool value)
		{
			data.VacationEnabled = value;
			InvokeAsync(StateHasChanged);
		}
	}
}
