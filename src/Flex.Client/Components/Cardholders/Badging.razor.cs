/*
 * Renders a badge-printing panel for one cardholder and drives it through a SignalR hub on a
 * locally running companion service. BuildRenderTree uses the cascaded CompanionStatus to pick one
 * of three views: the badging toolbar and cards when the companion is available, valid and reports
 * the same authority as the stored settings; a login prompt when it is only available; otherwise a
 * retry panel. OnInitializedAsync loads settings, prepares the loading alert and registers the hub
 * callbacks, and OnParametersSetAsync starts the hub whenever the status says the companion is
 * available. Picking a template stores its name and fetches a scaled preview, and Preview and
 * Print reuse that stored name. Hub callbacks feed progress, scanned prox cards, issue codes,
 * errors and status changes back into this component's fields or its parent's callbacks.
 */
using BlazorStrap;
using DevExpress.Blazor;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Companion;
using Flex.Client.DataObjects.Responses;
using Flex.Client.DataObjects.Settings;
using Flex.Client.Logging;
using Flex.Client.Services.Abstractions;
using Flurl;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CurrieTechnologies.Razor.SweetAlert2;

namespace Flex.Client.Components.Cardholders
{
    /// <summary>
    /// The render tree is written by hand, and every sequence number across all the builder methods
    /// is distinct; a new element needs a new, stable number so that Blazor's diffing keeps
    /// matching the same source position.
    /// </summary>
    [Authorize]
    public class Badging : ComponentBase, IDisposable
    {
        #region .Properties .injected

        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IStorageCaching Storage { get; set; }
        [Inject] private ILogger<Badging> Logger { get; set; }
        [Inject] private IAlertMixins Mixins { get; set; }
        /// <summary>
        /// Serves relative server API paths such as the template list, while
        /// RetryCompanionConnection creates its own short-timeout client for the companion.
        /// </summary>
        [Inject] private HttpClient HttpClient { get; set; }


        /// <summary>
        /// Both modal references are filled by the reference captures at the end of
        /// BuildRenderTree, so they stay null until the first render has completed.
        /// </summary>
        PreviewBadge previewBadgeModal;
        CompanionSettings companionSettingsModal;

        #endregion .Properties .injected

        #region .Properties .public

        /// <summary>
        /// Chooses which view renders and whether the hub is started. Statuses received from the
        /// companion are only passed up through CompanionStatusChanged and reach this property only
        /// if the parent cascades them back.
        /// </summary>
        [CascadingParameter] public Status CompanionStatus { get; set; }
        /// <summary>
        /// Supplies the cardholder, company and credentials sent with every preview and print
        /// request, and the cardholder used for credentials built from prox scans.
        /// </summary>
        [Parameter] public DetailResult Data { get; set; }
        /// <summary>
        /// Hiding only adds the d-none class, so while hidden the component stays alive and keeps
        /// its hub connection, selected template and preview.
        /// </summary>
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<Status> CompanionStatusChanged { get; set; }
        /// <summary>
        /// Raised for a scanned prox card only when AddCredentialModal is null.
        /// </summary>
        [Parameter] public EventCallback<ProxCardData> OnCompanionProxCard { get; set; }
        /// <summary>
        /// When set, a scanned prox card opens this modal with a prefilled credential instead of
        /// raising OnCompanionProxCard.
        /// </summary>
        [Parameter] public AddCredential AddCredentialModal { get; set; }

        #endregion .Properties .public

        /// <summary>
        /// Built in OnInitializedAsync and started later in OnParametersSetAsync. Its State decides
        /// whether the Preview and Print buttons are enabled.
        /// </summary>
        private HubConnection hubConnection;
        /// <summary>
        /// Holds the latest scaled preview. Side1 and Side2 are used directly as image sources.
        /// </summary>
        private BadgeTemplate _template;
        /// <summary>
        /// Set by OnProgress only while no loading alert is open. A value of null hides the
        /// progress card.
        /// </summary>
        private ProgressData _progress;

        /// <summary>
        /// Set by TemplateChanged and sent as the template name by PreviewActual and Print.
        /// </summary>
        private string _selectedTemplate;
        /// <summary>
        /// Loaded once from storage. It provides the authority URL, the issue-code options and the
        /// input to Credential.Create.
        /// </summary>
        private Settings settings;
        /// <summary>
        /// The credential object sent with the latest print. The OnIssueCode callback writes the
        /// issued code onto this same object.
        /// </summary>
        private Credential _printingCredential;
        /// <summary>
        /// While this alert is loading, OnProgress writes progress text into it instead of the
        /// progress bar.
        /// </summary>
        private SweetAlertMixin _loadingAlert;
        /// <summary>
        /// Rebuilds the same fixed class string on each read. It is shared by all three badging
        /// cards.
        /// </summary>
        protected string classname => new BlazorComponentUtilities.CssBuilder("mb-4 border border-tertiary").Build();

        #region .Properties .private

        private CancellationTokenSource _cts = new CancellationTokenSource();

        #endregion .Properties .private

        #region .Methods .private

        /// <summary>
        /// Stacks up to three cards: the toolbar always, a progress bar while rendering is under
        /// way, and the preview images once a preview exists.
        /// </summary>
        private void BuildBadgingCards(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BSCard>(7);
            builder.AddAttribute(8, "Color", BlazorStrap.Color.Dark);
            builder.AddAttribute(9, "Class", classname);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildToolbar);
            builder.CloseComponent();

            // Example: Max 100 and Current 40 shows a bar at 40 labelled with the description;
            // when Current reaches 100 the card disappears.
            if (_progress != null && _progress.Current < _progress.Max)
            {
                builder.OpenComponent<BSCard>(41);
                builder.AddAttribute(42, "Color", BlazorStrap.Color.Dark);
                builder.AddAttribute(43, "Class", classname);
                builder.AddAttribute(44, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenElement(45, "div");
                    card.AddAttribute(46, "class", "mx-3 py-2");
                    card.OpenComponent<BSProgress>(47);
                    card.AddAttribute(48, "Max", _progress.Max);
                    card.AddAttribute(49, "Value", _progress.Current);
                    card.AddAttribute(50, "IsAnimated", true);
                    card.AddAttribute(51, "IsStriped", true);
                    card.AddAttribute(52, "ChildContent", (RenderFragment)(progress =>
                        progress.AddContent(53, "Rendering " + _progress.Description)));
                    card.CloseComponent();
                    card.CloseElement();
                }));
                builder.CloseComponent();
            }

            if (_template != null)
            {
                builder.OpenComponent<BSCard>(54);
                builder.AddAttribute(55, "Color", BlazorStrap.Color.Dark);
                builder.AddAttribute(56, "Class", classname);
                builder.AddAttribute(57, "ChildContent", (RenderFragment)(card =>
                {
                    // Each side renders only if its image is non-empty, so a one-sided template
                    // shows a single image.
                    if (!string.IsNullOrEmpty(_template.Side1))
                    {
                        card.OpenElement(58, "div");
                        card.AddAttribute(59, "class", "p-3");
                        card.OpenElement(60, "img");
                        card.AddAttribute(61, "class", "shadow");
                        card.AddAttribute(62, "src", _template.Side1);
                        card.CloseElement();
                        card.CloseElement();
                    }

                    if (!string.IsNullOrEmpty(_template.Side2))
                    {
                        card.OpenElement(63, "div");
                        card.AddAttribute(64, "class", "p-3");
                        card.OpenElement(65, "img");
                        card.AddAttribute(66, "class", "shadow");
                        card.AddAttribute(67, "src", _template.Side2);
                        card.CloseElement();
                        card.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// The combo box fetches template names on demand through RetrieveAvailableTemplates, and
        /// each new value is routed to TemplateChanged.
        /// </summary>
        private void BuildToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BSRow>(11);
            builder.AddAttribute(12, "Class", "p-3");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<DxComboBox<string, string>>(14);
                toolbar.AddAttribute(15, "CssClass", "ml-2");
                toolbar.AddAttribute(16, "DataAsync",
                    new Func<CancellationToken, Task<IEnumerable<string>>>(RetrieveAvailableTemplates));
                toolbar.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, TemplateChanged));
                toolbar.CloseComponent();
                toolbar.AddMarkupContent(18, " ");

                toolbar.OpenComponent<BSButton>(19);
                toolbar.AddAttribute(20, "Class", "ml-2");
                toolbar.AddAttribute(21, "Color", BlazorStrap.Color.Secondary);
                // The enabled state is computed at render time, so a change in hub state only
                // shows on the buttons after the next render.
                toolbar.AddAttribute(22, "IsDisabled", !ButtonsEnabled());
                toolbar.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviewActual));
                toolbar.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
                    content.AddMarkupContent(25, "<i class=\"fad fa-print-search mr-2\"></i> Preview")));
                toolbar.CloseComponent();
                toolbar.AddMarkupContent(26, " ");

                toolbar.OpenComponent<BSButton>(27);
                toolbar.AddAttribute(28, "Class", "ml-2");
                toolbar.AddAttribute(29, "Color", BlazorStrap.Color.Secondary);
                toolbar.AddAttribute(30, "IsDisabled", !ButtonsEnabled());
                toolbar.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Print));
                toolbar.AddAttribute(32, "ChildContent", (RenderFragment)(content =>
                    content.AddMarkupContent(33, "<i class=\"fad fa-print mr-2\"></i> Print")));
                toolbar.CloseComponent();
                toolbar.AddMarkupContent(34, " ");

                toolbar.OpenComponent<BSButton>(35);
                toolbar.AddAttribute(36, "Class", "ml-2");
                toolbar.AddAttribute(37, "Color", BlazorStrap.Color.Secondary);
                // The settings button does not depend on template or hub state, so it works even
                // while Preview and Print are disabled.
                toolbar.AddAttribute(38, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => companionSettingsModal.Show()));
                toolbar.AddAttribute(39, "ChildContent", (RenderFragment)(content =>
                    content.AddMarkupContent(40, "<i class=\"fad fa-cog\"></i>")));
                toolbar.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws static markup styled as a SweetAlert2 error popup rather than opening a live
        /// alert. The Login link opens the companion's login page in a new tab and passes this
        /// client's authority URL as the authority query parameter, the same value
        /// MatchingAuthority later compares against.
        /// </summary>
        private void BuildLoginPrompt(RenderTreeBuilder builder)
        {
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "d-flex flex-row align-content-center justify-content-center mt-5");
            builder.AddAttribute(70, "style", "overflow-y: auto;");
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "aria-labelledby", "swal2-title");
            builder.AddAttribute(73, "aria-describedby", "swal2-content");
            builder.AddAttribute(74, "class", "swal2-popup swal2-modal swal2-icon-error swal2-show card bg-light border d-flex");
            builder.AddAttribute(75, "tabindex", "-1");
            builder.AddAttribute(76, "role", "dialog");
            builder.AddAttribute(77, "aria-live", "assertive");
            builder.AddAttribute(78, "aria-modal", "true");
            builder.AddMarkupContent(79, "<div class=\"swal2-header\"><div class=\"swal2-icon swal2-warning d-flex\"><div class=\"swal2-icon-content\" style=\"font-size: 2.75em;\"><i class=\"fad fa-lock-alt\"></i></div></div>\n                    <h2 class=\"swal2-title d-flex\">Oops...</h2></div>\n                ");
            builder.AddMarkupContent(80, "<div class=\"swal2-content\"><div id=\"swal2-content\" class=\"swal2-html-container d-block\">Flex Companion needs to be authenticated.</div></div>\n                ");
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "swal2-actions");
            builder.OpenElement(83, "a");
            builder.AddAttribute(84, "href",
                "http://localhost:47926/companion/login".SetQueryParam("authority", settings?.AuthorityUrl).ToString());
            builder.AddAttribute(85, "target", "_blank");
            builder.AddAttribute(86, "class", "btn btn-primary d-inline-block");
            builder.AddContent(87, "Login");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws the same popup-style markup with a Retry button wired to RetryCompanionConnection,
        /// a hidden Cancel button and a footer link to the installer.
        /// </summary>
        private void BuildMissingCompanion(RenderTreeBuilder builder)
        {
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "d-flex flex-row align-content-center justify-content-center mt-5");
            builder.AddAttribute(90, "style", "overflow-y: auto;");
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "aria-labelledby", "swal2-title");
            builder.AddAttribute(93, "aria-describedby", "swal2-content");
            builder.AddAttribute(94, "class", "swal2-popup swal2-modal swal2-icon-error swal2-show card bg-light border d-flex");
            builder.AddAttribute(95, "tabindex", "-1");
            builder.AddAttribute(96, "role", "dialog");
            builder.AddAttribute(97, "aria-live", "assertive");
            builder.AddAttribute(98, "aria-modal", "true");
            builder.AddMarkupContent(99, "<div class=\"swal2-header\"><div class=\"swal2-icon swal2-error border-0 d-flex\"><div class=\"swal2-icon-content\" style=\"font-size: 5em;\"><i class=\"fal fa-sad-tear\"></i></div></div>\n                    <h2 class=\"swal2-title d-flex\">Missing Companion</h2></div>\n                ");
            builder.AddMarkupContent(100, "<div class=\"swal2-content\"><div id=\"swal2-content\" class=\"swal2-html-container d-block\">Unable to connect to the FusionX Companion.</div></div>\n                ");
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "swal2-actions");
            builder.OpenElement(103, "button");
            builder.AddAttribute(104, "type", "button");
            builder.AddAttribute(105, "class", "swal2-confirm swal2-styled d-inline-block");
            builder.AddAttribute(106, "aria-label", "");
            builder.AddAttribute(107, "style", "border-left-color: rgb(48, 133, 214); border-right-color: rgb(48, 133, 214);");
            builder.AddAttribute(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RetryCompanionConnection));
            builder.AddContent(109, "Retry");
            builder.CloseElement();
            builder.AddMarkupContent(110, " ");
            builder.AddMarkupContent(111, "<button type=\"button\" class=\"swal2-cancel swal2-styled d-none\" aria-label>Cancel</button>");
            builder.CloseElement();
            builder.AddMarkupContent(112, " ");
            builder.AddMarkupContent(113, "<div class=\"swal2-footer\" style=\"display: flex;\"><a href=\"http://downloads.example/Installs/FusionX%20Companion/Current/FusionX%20Companion%20Install.exe\">Do you need the Companion? Click here to download it.</a></div>");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Routes companion progress to one of two places. While the print alert is loading, the
        /// description replaces the alert's HTML and _progress is left untouched. Otherwise
        /// _progress drives the progress card: a Current value of 100 or more clears it, and below
        /// that the card still hides itself once Current reaches Max.
        /// </summary>
        private async Task OnProgress(ProgressData p)
        {
            Logger.LogInformation(p);
            if (await _loadingAlert.IsLoadingAsync())
            {
                await _loadingAlert.UpdateAsync(new SweetAlertOptions { Html = p.Description });
            }
            else
            {
                _progress = p.Current >= 100 ? null : p;
                StateHasChanged();
            }
        }

        #endregion .Methods .private

        #region .Methods .protected

        /// <summary>
        /// The outer div wraps only the status-dependent view. The two modals render after it in
        /// every branch, so their references are captured whichever view is shown.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Visible ? string.Empty : "d-none");
            // The full check must come first. Reaching the Available-only branch means the
            // companion answered but is not valid for this client or reports another authority,
            // which calls for a login.
            if (CompanionStatus.Available && CompanionStatus.IsValid && MatchingAuthority())
            {
                builder.OpenComponent<BSRow>(2);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<BSCol>(4);
                    row.AddAttribute(5, "XS", "12");
                    row.AddAttribute(6, "ChildContent", (RenderFragment)BuildBadgingCards);
                    row.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else if (CompanionStatus.Available)
            {
                BuildLoginPrompt(builder);
            }
            else
            {
                BuildMissingCompanion(builder);
            }

            builder.CloseElement();
            builder.AddMarkupContent(114, " ");
            builder.OpenComponent<PreviewBadge>(115);
            builder.AddComponentReferenceCapture(116, value => previewBadgeModal = (PreviewBadge)value);
            builder.CloseComponent();
            builder.AddMarkupContent(117, " ");
            builder.OpenComponent<CompanionSettings>(118);
            builder.AddComponentReferenceCapture(119, value => companionSettingsModal = (CompanionSettings)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the hub but does not start it. Payloads omit null members, enums travel as
        /// camel-case strings with integer values still accepted, and NaN or infinite floats are
        /// written as the type's default value.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _loadingAlert = Mixins.Loading(this);
            settings = await Storage.Retrieve<Settings>(false);

            hubConnection = new HubConnectionBuilder()
                .WithUrl("http://localhost:47926/signalr/badging")
                .AddNewtonsoftJsonProtocol(options =>
                {
                    options.PayloadSerializerSettings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
                    options.PayloadSerializerSettings.Converters.Add(
                        new StringEnumConverter(
                            new CamelCaseNamingStrategy(true, false, true), true));
                    options.PayloadSerializerSettings.FloatFormatHandling = FloatFormatHandling.DefaultValue;
                })
                .WithAutomaticReconnect()
                .Build();

            // Handlers are registered before any StartAsync, so the first messages after
            // connecting are not lost.
            hubConnection.On<ProgressData>("OnProgress", async (p) => await OnProgress(p));
            hubConnection.On<ProxCardData>("OnProxCard", p =>
            {
                Logger.LogInformation(p);
                // With no credential modal attached, the raw scan goes to the parent through
                // OnCompanionProxCard.
                if (AddCredentialModal == null)
                {
                    OnCompanionProxCard.InvokeAsync(p);
                    return;
                }

                // Builds a fresh credential for the current cardholder, filled with the scanned
                // number and facility code and stamped as printed now.
                var newCredential = Credential.Create(settings, Data.Cardholder);
                newCredential.CardNumber = p.NumberValue;
                newCredential.FacilityCode = p.FacilityCodeValue;
                newCredential.Printed = DateTime.Now;
                AddCredentialModal.Show(newCredential);
            });
            // Writes onto the credential chosen by the latest Print, which is either an entry of
            // Data.Credentials or the freshly built one.
            hubConnection.On<int>("OnIssueCode", p => { _printingCredential.IssueCode = p; });
            hubConnection.On<string, int>("OnError", async (param, code) =>
            {
                Logger.LogError(new { Message = "OnError", param, code });
                Mixins.DisplayToast("Oops...", $"Companion error {code}, {param}", SweetAlertIcon.Warning);
            });

            // Status pushes from the companion are forwarded to the parent unchanged.
            hubConnection.On<Status>("OnStatus",
                async p => { await CompanionStatusChanged.InvokeAsync(p); });
        }

        /// <summary>
        /// Runs on every parameter update, so a status that turns available triggers a connection
        /// attempt. A failed start is only logged and leaves the hub Disconnected, which keeps the
        /// buttons disabled and lets the next parameter update try again. After a successful start,
        /// the automatic reconnect covers drops, and since the state is then Reconnecting rather
        /// than Disconnected, StartAsync is not called again.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            if (CompanionStatus != null && CompanionStatus.Available)
            {
                if (hubConnection.State == HubConnectionState.Disconnected)
                {
                    try
                    {
                        await hubConnection.StartAsync();
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "Error connecting to FusionX Companion");
                    }
                }
            }
        }

        public void Dispose()
        {
            hubConnection.DisposeAsync();
        }

        #endregion .Methods .protected

        #region .Methods .public

        /// <summary>
        /// Polls the companion status endpoint with a private client limited to 2.5 seconds. On a
        /// success response the status is pushed to the parent and a success toast shows. A timeout
        /// surfaces as OperationCanceledException and shows an error toast. Error responses and
        /// other exceptions are only logged.
        /// </summary>
        private async Task RetryCompanionConnection()
        {
            var httpClient = new HttpClient { Timeout = TimeSpan.FromMilliseconds(2500) };
            try
            {
                var jsend = await httpClient.GetJsendAsync("http://localhost:47926/companion/status");
                if (jsend.IsSuccess())
                {
                    var status = jsend.Deserialize<Status>();
                    await CompanionStatusChanged.InvokeAsync(status);
                    Logger.LogInformation(status);
                    Mixins.DisplayToast("FusionX Companion", "Connected Successfully", SweetAlertIcon.Success);
                    return;
                }

                Logger.LogWarning($"Error response from companion status: {jsend.Message}");
            }
            catch (OperationCanceledException)
            {
                Mixins.DisplayToast("FusionX Companion", "Unable to connect", SweetAlertIcon.Error);
            }
            catch (Exception e)
            {
                Logger.LogInformation(e, "Unable to connected to the FusionX Companion");
            }
        }

        /// <summary>
        ///     Updates the Preview
        /// </summary>
        private async Task TemplateChanged(string template)
        {
            try
            {
                // The name is stored before the hub call, so the buttons can enable on the next
                // render even if the preview fails.
                _selectedTemplate = template;

                // Asks for a scaled preview using the first credential, or null when the
                // cardholder has none.
                var result = await hubConnection.InvokeAsync<BadgeTemplate>("PreviewBadge",
                    new PreviewBadgeParams
                    {
                        TemplateName = template,
                        Scaled = true,
                        Cardholder = Data.Cardholder,
                        Credential = Data.Credentials.FirstOrDefault(),
                        Company = Data.Company,
                    });

                _template = result;
                // The hub call resumes off the renderer's context, so the re-render is dispatched
                // through InvokeAsync.
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        /// <summary>
        /// Sends the same request as TemplateChanged but unscaled, and shows the result in the
        /// preview modal. Failures are only logged, and no modal appears.
        /// </summary>
        private async Task PreviewActual()
        {
            try
            {
                var result = await hubConnection.InvokeAsync<BadgeTemplate>("PreviewBadge",
                    new PreviewBadgeParams
                    {
                        TemplateName = _selectedTemplate,
                        Scaled = false,
                        Cardholder = Data.Cardholder,
                        Credential = Data.Credentials.FirstOrDefault(),
                        Company = Data.Company,
                    });
                await previewBadgeModal.Show(result);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        /// <summary>
        /// Chooses the credential to print: a single credential is used as is; with several, the
        /// first whose CardType is not 3 is used; with none, or when every credential is type 3, a
        /// freshly built credential is sent. Example: types [3, 1] print the type-1 credential.
        /// Issue-code auto-increment is on only when Auto is exactly true, and a missing Min or Max
        /// is sent as 0.
        /// </summary>
        private async Task Print()
        {
            try
            {
                // The alert opens before the hub call, so progress pushed during printing shows
                // inside it through OnProgress.
                _loadingAlert.FireAsync("Printing", "Please wait while we print the badge");

                // Cleared so that a credential from an earlier print is never reused.
                _printingCredential = null;
                if (Data.Credentials.Any())
                {
                    if (Data.Credentials.Count == 1)
                    {
                        _printingCredential = Data.Credentials.First();
                    } else
                    {
                        _printingCredential = Data.Credentials.FirstOrDefault(p => p.CardType != 3);
                    }
                }

                var newCredential = Credential.Create(settings, Data.Cardholder);
                // The fresh credential's UniqueKey is forced to Guid.Empty before it is sent.
                newCredential.UniqueKey = Guid.Empty;
                await hubConnection.InvokeAsync("PrintBadge",
                    new PrintBadgeRequest
                    {
                        TemplateName = _selectedTemplate,
                        Cardholder = Data.Cardholder,
                        Credential = _printingCredential ??= newCredential,
                        Company = Data.Company,
                        IncrementIssueCode = settings.Badging.IssueCode.Auto == true,
                        MaxIssueCode = settings.Badging.IssueCode.Max ?? 0,
                        MinIssueCode = settings.Badging.IssueCode.Min ?? 0
                    });

                // Closes only after the companion's PrintBadge call returns. On failure the catch
                // closes it and shows an error toast.
                await _loadingAlert.CloseAsync();
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                await _loadingAlert.CloseAsync();
                Mixins.DisplayToast("Oops...", "Unable to print the badge", SweetAlertIcon.Error);
            }
        }

        /// <summary>
        /// Loads template names from the server API. A non-success response yields an empty list,
        /// which leaves the combo box empty.
        /// </summary>
        private async Task<IEnumerable<string>> RetrieveAvailableTemplates(CancellationToken ct = default)
        {
            var result = await HttpClient.GetJsendAsync("/api/v2/badging/templates");
            if (result.IsSuccess())
            {
                return result.Deserialize<string[]>();
            }

            return Array.Empty<string>();
        }

        /// <summary>
        /// Requires a non-empty authority from the companion and compares it with the stored
        /// authority URL using Flurl's Url equality. Any exception while comparing is logged and
        /// counts as a mismatch, which leads to the login prompt.
        /// </summary>
        private bool MatchingAuthority()
        {
            try
            {
                if (CompanionStatus == null || string.IsNullOrEmpty(CompanionStatus.Authority))
                {
                    return false;
                }

                var clientUrl = new Url(settings.AuthorityUrl);
                var companionUrl = new Url(CompanionStatus.Authority);
                return clientUrl.Equals(companionUrl);
            }
            catch (Exception e)
            {
                Logger.LogError(e, nameof(MatchingAuthority));
                return false;
            }
        }

        /// <summary>
        /// Only the Disconnected state disables the buttons; Connecting and Reconnecting leave them
        /// enabled as long as a template is selected.
        /// </summary>
        private bool ButtonsEnabled()
        {
            if (string.IsNullOrEmpty(_selectedTemplate) || hubConnection.State == HubConnectionState.Disconnected)
            {
                return false;
            }

            return true;
        }

        #endregion .Methods .public

        #region .classes .public

        /// <summary>
        /// Payload for the hub's PreviewBadge method. Scaled separates the inline preview (true)
        /// from the full-size modal preview (false).
        /// </summary>
        public class PreviewBadgeParams
        {
            public string TemplateName { get; set; }
            public bool Scaled { get; set; }
            public Cardholder Cardholder { get; set; }
            public Credential Credential { get; set; }
            public Company Company { get; set; }
        }

        /// <summary>
        /// Payload for the hub's PrintBadge method. The issue-code range is filled from settings,
        /// with 0 standing in for an unset bound.
        /// </summary>
        public class PrintBadgeRequest
        {
            public string TemplateName { get; set; }
            public Cardholder Cardholder { get; set; }
            public Credential Credential { get; set; }
            public Company Company { get; set; }
            public bool IncrementIssueCode { get; set; }
            public int MinIssueCode { get; set; }
            public int MaxIssueCode { get; set; }
        }

        /// <summary>
        /// Progress pushed by the companion. This component reads only Current, Max and
        /// Description.
        /// </summary>
        public class ProgressData
        {
            public int Min { get; set; }
            public int Max { get; set; }
            public int Current { get; set; }
            public string Description { get; set; }
        }

        #endregion .classes .public
    }
}
