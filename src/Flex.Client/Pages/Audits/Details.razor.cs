/*
 * Shows one audit record, chosen by the id in the route, as a read-only page. When parameters are
 * set, the short-guid id becomes a Guid and the record is fetched over HTTP; the JSON-typed
 * details are then sorted by name and numbered. The render tree lays out a summary card, links to
 * parent, child and task audits, a fields table, a table of non-JSON details, and one card per
 * JSON detail holding an empty div with id jsonEditor{index}. After rendering, OnAfterRenderAsync
 * fills those divs with JSON editors through JS interop, pairing each div with its value by that
 * index. The _rendered flag is reset on every parameter change, so editors are made once per
 * record and not again on its later renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BlazorStrap;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Layout;
using Flex.Client.DataObjects.AuditHistory;
using Flex.Client.DataObjects.Responses;
using Flex.Client.DataObjects.Settings;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;



namespace Flex.Client.Pages.Audits
{
    /// <summary>
    /// Page at /audit/{Id} for signed-in users only, drawn inside MainLayout; loading state comes
    /// from LoadableComponent and drives whether the body is drawn.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/audit/{Id}")]
    public class Details : LoadableComponent
    {

        // Build a dictionary of all the JSON editors on the page
        private Dictionary<int, ElementReference> editors = new();

        /// <summary>
        /// Becomes true once at least one JSON editor has been created. After that, later renders
        /// of the same record never create editors again.
        /// </summary>
        private bool _rendered;

        /// <summary>
        /// Pairs of (index, detail) for the JSON-typed details only, sorted by name. The index is
        /// the key in editors and the suffix of each editor div's id, so both ends of the editor
        /// hookup depend on this numbering.
        /// </summary>
        private IEnumerable<(int, AuditDetail)> details;

        /// <summary>
        /// Guid form of the route Id; it is the value placed in the fetch URL, not the raw route
        /// string.
        /// </summary>
        private Guid _uniqueKey;

        [Parameter]
        public string Id { get; set; }

        /// <summary>
        /// The fetched record. It is null until a fetch succeeds, and every section of the body is
        /// drawn only when it is set.
        /// </summary>
        private AuditDetails _auditDetail { get; set; }

        /// <summary>
        /// Read in BuildRenderTree only, to decide whether the Tenant Id row is shown.
        /// </summary>
        private Settings Settings { get; set; }

        [Inject]
        private IStorageCaching Storage { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// JS runtime handed to the editor-creation call in OnAfterRenderAsync.
        /// </summary>
        [Inject]
        private IJSRuntime Runtime { get; set; }

        [Inject]
        private IAlertMixins Mixins { get; set; }

        /// <summary>
        /// Used for the JSend-style GET of the audit record.
        /// </summary>
        [Inject]
        private HttpClient HttpClient { get; set; }

        /// <summary>
        /// Runs once per component instance, so Settings stays the same when the user moves between
        /// audits (for example through the parent or child links) and only Id changes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Settings = await Storage.Retrieve<Settings>(false, null);
        }

        /// <summary>
        /// Runs on the first load and again whenever Id changes, so everything tied to the previous
        /// record is reset here before the new fetch.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Marks the page as loading so the render tree shows only the Loading component until
            // LoadingFinished is called below.
            LoadState.LoadingStarted();
            // Clearing the flag and the editor map lets OnAfterRenderAsync build editors for the
            // new record; without this, a navigation to another audit would keep the old flag and
            // create no editors.
            _rendered = false;
            editors.Clear();
            // The route carries the short-guid text; the cast yields the full Guid used for the
            // request.
            _uniqueKey = ((ShortGuid)Id).Guid;
            // Guid.ToString() gives the hyphenated 36-character form, so the path looks like
            // /ui/audit/xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx.
            var url = "/ui/audit/" + _uniqueKey.ToString();
            var response = await HttpClient.GetJsendAsync(url);
            // _auditDetail is assigned only on success; on failure it keeps whatever value it held
            // before this call.
            if (response.IsSuccess())
            {
                _auditDetail = response.Deserialize<AuditDetails>();
            }
            if (_auditDetail != null)
            {
                // ToArray fixes the sorted order before numbering, so the indices stay the same
                // each time details is enumerated. Example: JSON details named "b" and "a" become
                // (0, a) and (1, b), which gives the divs jsonEditor0 and jsonEditor1.
                details = _auditDetail.Details
                    .Where(p => p.PropertyType == AuditPropertyTypeCode.Json)
                    .OrderBy(p => p.Name)
                    .ToArray()
                    .Select((p, i) => (i, p));
            }
            // Ends the loading state on both the success and the failure path, after which the
            // body below the Loading component is drawn.
            LoadState.LoadingFinished();
            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// Editors need the divs to exist in the browser DOM, so they are created here after a
        /// render rather than while the tree is being built.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Skips work once editors exist for the current record. Because the flag only becomes
            // true inside the loop, a render with no editors leaves it false and a later render
            // tries again.
            if (!_rendered)
            {
                foreach (var item in editors)
                {
                    // Keys in editors are indices taken from details, so First finds the matching
                    // pair and returns the raw JSON string for that editor.
                    var json = details.First(p => p.Item1 == item.Key).Item2.Value;
                    // Must match the id written on the card's inner div in BuildRenderTree,
                    // because the editor is located by this element id.
                    var elementId = $"jsonEditor{item.Key}";
                    // Calls are awaited one by one, so editors are created in index order, one
                    // interop call after another.
                    await item.Value.JsonEditorCreateByElementId(Runtime, elementId, json);
                    _rendered = true;
                }
            }
        }

        /// <summary>
        /// Draws the Loading component on every render; the page body is added only once loading
        /// has finished.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Loading>(0);
            // Hands the inherited load-state provider to Loading so it can show progress while the
            // fetch runs.
            __builder.AddAttribute(1, "LoadStateProvider", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(LoadStateProvider));
            __builder.CloseComponent();
            // Checking for null first keeps the body from being drawn when no provider is present.
            if (LoadStateProvider != null && !LoadStateProvider.IsLoading)
            {
            // Outer margin container that wraps every section; it is closed by the last
            // CloseElement of this method.
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "m-5");
            __builder.OpenComponent<BSRow>(4);
            __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<BSCol>(6);
                __builder2.AddAttribute(7, "XS", "12");
                __builder2.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddMarkupContent(9, "<h2>Audit Details</h2>");
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            // Every section below reads _auditDetail, so the whole block is skipped when no record
            // was loaded.
            if (_auditDetail != null)
            {
                __builder.OpenComponent<BSRow>(10);
                __builder.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<BSCol>(12);
                    __builder2.AddAttribute(13, "XS", "12");
                    __builder2.AddAttribute(14, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenElement(15, "div");
                        __builder3.AddAttribute(16, "class", "card");
                        // Summary card: three side-by-side columns of label/value rows, each a row
                        // div holding a col-4 label and a value column.
                        __builder3.AddMarkupContent(17, "<div class=\"card-header bg-primary text-white\">Summary</div>\r\n                        ");
                        __builder3.OpenElement(18, "div");
                        __builder3.AddAttribute(19, "class", "card-body");
                        __builder3.OpenElement(20, "div");
                        __builder3.AddAttribute(21, "class", "row");
                        __builder3.OpenElement(22, "div");
                        __builder3.AddAttribute(23, "class", "col");
                        __builder3.OpenElement(24, "div");
                        __builder3.AddAttribute(25, "class", "row");
                        __builder3.AddMarkupContent(26, "<label class=\"col col-4\">Operator:</label>\r\n                                        ");
                        __builder3.OpenElement(27, "div");
                        __builder3.AddAttribute(28, "class", "col");
                        __builder3.AddContent(29, _auditDetail.Audit.OperatorName);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(30, "\r\n                                    ");
                        __builder3.OpenElement(31, "div");
                        __builder3.AddAttribute(32, "class", "row");
                        __builder3.AddMarkupContent(33, "<label class=\"col col-4\">Action:</label>\r\n                                        ");
                        __builder3.OpenElement(34, "div");
                        __builder3.AddAttribute(35, "class", "col");
                        // Shows the action enum as title-cased words through Humanizer instead of
                        // its raw member name.
                        __builder3.AddContent(36, global::Humanizer.EnumHumanizeExtensions.Humanize(_auditDetail.Audit.AuditAction, global::Humanizer.LetterCasing.Title));
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(37, "\r\n                                    ");
                        __builder3.OpenElement(38, "div");
                        __builder3.AddAttribute(39, "class", "row");
                        __builder3.AddMarkupContent(40, "<label class=\"col col-4\">Admin Level:</label>\r\n                                        ");
                        __builder3.OpenElement(41, "div");
                        __builder3.AddAttribute(42, "class", "col");
                        // AdminLevel is stored numerically on the audit; the cast shows it by its
                        // AdminLevel enum name, or by the number when no member matches.
                        __builder3.AddContent(43, (Flex.Client.DataObjects.Privileges.AdminLevel) _auditDetail.Audit.AdminLevel);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(44, "\r\n                                    ");
                        __builder3.OpenElement(45, "div");
                        __builder3.AddAttribute(46, "class", "row");
                        __builder3.AddMarkupContent(47, "<label class=\"col col-4\">Field Count:</label>\r\n                                        ");
                        __builder3.OpenElement(48, "div");
                        __builder3.AddAttribute(49, "class", "col");
                        __builder3.AddContent(50, _auditDetail.Audit.FieldCount);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(51, "\r\n\r\n                                ");
                        __builder3.OpenElement(52, "div");
                        __builder3.AddAttribute(53, "class", "col");
                        __builder3.OpenElement(54, "div");
                        __builder3.AddAttribute(55, "class", "row");
                        __builder3.AddMarkupContent(56, "<label class=\"col col-4\">Audit DateTime:</label>\r\n                                        ");
                        __builder3.OpenElement(57, "div");
                        __builder3.AddAttribute(58, "class", "col");
                        __builder3.AddContent(59, _auditDetail.Audit.AuditDateTime);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(60, "\r\n                                    ");
                        __builder3.OpenElement(61, "div");
                        __builder3.AddAttribute(62, "class", "row");
                        __builder3.AddMarkupContent(63, "<label class=\"col col-4\">Created:</label>\r\n                                        ");
                        __builder3.OpenElement(64, "div");
                        __builder3.AddAttribute(65, "class", "col");
                        __builder3.AddContent(66, _auditDetail.Audit.DateCreated);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(67, "\r\n                                    ");
                        __builder3.OpenElement(68, "div");
                        __builder3.AddAttribute(69, "class", "row");
                        __builder3.AddMarkupContent(70, "<label class=\"col col-4\">Source:</label>\r\n                                        ");
                        __builder3.OpenElement(71, "div");
                        __builder3.AddAttribute(72, "class", "col");
                        __builder3.AddContent(73, _auditDetail.Audit.Source);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(74, "\r\n                                    ");
                        __builder3.OpenElement(75, "div");
                        __builder3.AddAttribute(76, "class", "row");
                        __builder3.AddMarkupContent(77, "<label class=\"col col-4\">Detail Count:</label>\r\n                                        ");
                        __builder3.OpenElement(78, "div");
                        __builder3.AddAttribute(79, "class", "col");
                        __builder3.AddContent(80, _auditDetail.Audit.DetailCount);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(81, "\r\n\r\n                                ");
                        __builder3.OpenElement(82, "div");
                        __builder3.AddAttribute(83, "class", "col");
                        __builder3.OpenElement(84, "div");
                        __builder3.AddAttribute(85, "class", "row");
                        __builder3.AddMarkupContent(86, "<label class=\"col col-4\">Action TimeSpan:</label>\r\n                                        ");
                        __builder3.OpenElement(87, "div");
                        __builder3.AddAttribute(88, "class", "col");
                        // Action TimeSpan is read from the details object itself, not from its
                        // nested Audit.
                        __builder3.AddContent(89, _auditDetail.AuditActionTimeSpan);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        // The Tenant Id row appears only when the stored settings report that
                        // segregation is on.
                        if (Settings.Segregation.UsesSegregation ==  true)
                        {
                            __builder3.OpenElement(90, "div");
                            __builder3.AddAttribute(91, "class", "row");
                            __builder3.AddMarkupContent(92, "<label class=\"col col-4\">Tenant Id:</label>\r\n                                            ");
                            __builder3.OpenElement(93, "div");
                            __builder3.AddAttribute(94, "class", "col");
                            __builder3.AddContent(95, _auditDetail.TenantId);
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        // An empty Guid means the audit has no parent, and then no parent link is
                        // drawn.
                        if (System.Guid.Empty != _auditDetail.Audit.ParentAction)
                        {
                            __builder3.OpenElement(96, "div");
                            __builder3.AddAttribute(97, "class", "row");
                            __builder3.AddMarkupContent(98, "<label class=\"col col-4\">Parent Id:</label>\r\n                                            ");
                            __builder3.OpenElement(99, "div");
                            __builder3.AddAttribute(100, "class", "col");
                            __builder3.OpenElement(101, "a");
                            // The link is relative and uses the short-guid form, which the route
                            // on this page turns back into a Guid.
                            __builder3.AddAttribute(102, "href", "audit/" + System.ShortGuidExtension.ToShortGuid(_auditDetail.Audit.ParentAction));
                            __builder3.AddContent(103, " #");
                            // Characters from index 24 onward of the hyphenated Guid text are its
                            // last 12 hex digits, so the link text reads " #" followed by that
                            // final group.
                            __builder3.AddContent(104, _auditDetail.Audit.ParentAction.ToString().Substring(24));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }

                        // Closes, in order, the third column, the row of columns, the card body
                        // and the card.
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
                // The child actions list is drawn only when there is at least one entry.
                if (_auditDetail.AuditChildActions.Any())
                {
                    __builder.OpenComponent<BSRow>(105);
                    __builder.AddAttribute(106, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                        __builder2.OpenComponent<BSCol>(107);
                        __builder2.AddAttribute(108, "XS", "12");
                        __builder2.AddAttribute(109, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.OpenElement(110, "ul");
                            __builder3.AddAttribute(111, "class", "list-inline");
                            __builder3.AddMarkupContent(112, "<li class=\"list-inline-item\"><label><b>Child Actions: </b></label></li>");
                            // Each entry is deconstructed into a Guid, which builds the link
                            // target, and a second value, which becomes the link text.
                            foreach (var (fst, snd) in _auditDetail.AuditChildActions)
                            {
                                __builder3.OpenElement(113, "li");
                                __builder3.AddAttribute(114, "class", "list-inline-item");
                                __builder3.AddContent(115, "[ ");
                                __builder3.OpenElement(116, "a");
                                __builder3.AddAttribute(117, "href", "audit/" + System.ShortGuidExtension.ToShortGuid(fst));
                                // The second value is humanized in title case; task entries below
                                // show theirs unchanged.
                                __builder3.AddContent(118, snd.Humanize(LetterCasing.Title));
                                __builder3.CloseElement();
                                __builder3.AddContent(119, " ]");
                                __builder3.CloseElement();
                            }
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }));
                    __builder.CloseComponent();
                }
                // The Tasks list follows the same pattern as child actions, but its column has no
                // XS width set.
                if (_auditDetail.AuditTaskActions.Any())
                {
                    __builder.OpenComponent<BSRow>(120);
                    __builder.AddAttribute(121, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                        __builder2.OpenComponent<BSCol>(122);
                        __builder2.AddAttribute(123, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.OpenElement(124, "ul");
                            __builder3.AddAttribute(125, "class", "list-inline");
                            __builder3.AddMarkupContent(126, "<li class=\"list-inline-item\"><label><b>Tasks</b></label></li>");
                            foreach (var (fst, snd) in _auditDetail.AuditTaskActions)
                            {
                                __builder3.OpenElement(127, "li");
                                __builder3.AddAttribute(128, "class", "list-inline-item");
                                __builder3.AddContent(129, "[ ");
                                __builder3.OpenElement(130, "a");
                                __builder3.AddAttribute(131, "href", "audit/" + System.ShortGuidExtension.ToShortGuid(fst));
                                // Task text is written as it is, with no humanizing.
                                __builder3.AddContent(132, snd);
                                __builder3.CloseElement();
                                __builder3.AddContent(133, " ]");
                                __builder3.CloseElement();
                            }
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }));
                    __builder.CloseComponent();
                }
                // The Fields card is drawn only when the record has at least one field.
                if (_auditDetail.Fields.Any())
                {
                    __builder.OpenComponent<BSRow>(134);
                    __builder.AddAttribute(135, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                        __builder2.OpenComponent<BSCol>(136);
                        __builder2.AddAttribute(137, "XS", "12");
                        __builder2.AddAttribute(138, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.OpenElement(139, "div");
                            __builder3.AddAttribute(140, "class", "card");
                            __builder3.AddMarkupContent(141, "<div class=\"card-header bg-primary text-white\">Fields</div>\r\n                            ");
                            __builder3.OpenElement(142, "div");
                            __builder3.AddAttribute(143, "class", "card-body");
                            __builder3.OpenElement(144, "table");
                            __builder3.AddAttribute(145, "class", "table table-striped");
                            __builder3.OpenElement(146, "thead");
                            __builder3.OpenElement(147, "tr");
                            // The first header cell is empty, matching the empty first cell in
                            // each body row.
                            __builder3.AddMarkupContent(148, "<th scope=\"col\"></th>\r\n                                            ");
                            __builder3.OpenElement(149, "th");
                            __builder3.AddAttribute(150, "scope", "col");
                            // Humanizer splits the PascalCase text into words, so "FieldName"
                            // appears as "Field Name".
                            __builder3.AddContent(151, global::Humanizer.StringHumanizeExtensions.Humanize("FieldName", global::Humanizer.LetterCasing.Title));
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(152, "\r\n                                            ");
                            __builder3.OpenElement(153, "th");
                            __builder3.AddAttribute(154, "scope", "col");
                            __builder3.AddContent(155, global::Humanizer.StringHumanizeExtensions.Humanize("TableName", global::Humanizer.LetterCasing.Title));
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(156, "\r\n                                            ");
                            __builder3.OpenElement(157, "th");
                            __builder3.AddAttribute(158, "scope", "col");
                            __builder3.AddContent(159, "Value");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(160, "\r\n                                            ");
                            __builder3.OpenElement(161, "th");
                            __builder3.AddAttribute(162, "scope", "col");
                            __builder3.AddContent(163, global::Humanizer.StringHumanizeExtensions.Humanize("OriginalValue", global::Humanizer.LetterCasing.Title));
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(164, "\r\n                                            ");
                            __builder3.OpenElement(165, "th");
                            __builder3.AddAttribute(166, "scope", "col");
                            __builder3.AddContent(167, global::Humanizer.StringHumanizeExtensions.Humanize("SystemOperation", global::Humanizer.LetterCasing.Title));
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(168, "\r\n                                            ");
                            __builder3.OpenElement(169, "th");
                            __builder3.AddAttribute(170, "scope", "col");
                            __builder3.AddContent(171, global::Humanizer.StringHumanizeExtensions.Humanize("Operation", global::Humanizer.LetterCasing.Title));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(172, "\r\n                                    ");
                            __builder3.OpenElement(173, "tbody");
                            foreach (var d in _auditDetail.Fields)
                            {
                                __builder3.OpenElement(174, "tr");
                                // Empty leading cell that lines up with the blank first header.
                                __builder3.AddMarkupContent(175, "<td></td>\r\n                                                ");
                                __builder3.OpenElement(176, "td");
                                __builder3.AddContent(177, d.FieldName);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(178, "\r\n                                                ");
                                __builder3.OpenElement(179, "td");
                                __builder3.AddContent(180, d.TableName);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(181, "\r\n                                                ");
                                __builder3.OpenElement(182, "td");
                                __builder3.AddContent(183, d.Value);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(184, "\r\n                                                ");
                                __builder3.OpenElement(185, "td");
                                __builder3.AddContent(186, d.OriginalValue);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(187, "\r\n                                                ");
                                __builder3.OpenElement(188, "td");
                                __builder3.AddContent(189, d.SystemOperation);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(190, "\r\n                                                ");
                                __builder3.OpenElement(191, "td");
                                // Operation is turned into text with ToString before display.
                                __builder3.AddContent(192, d.Operation.ToString());
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                            }
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }));
                    __builder.CloseComponent();
                }
                // This table takes exactly the details that the JSON editor cards leave out, so
                // each detail appears in one of the two places.
                if (_auditDetail.Details.Any(d => d.PropertyType != AuditPropertyTypeCode.Json))
                {
                    __builder.OpenComponent<BSRow>(193);
                    __builder.AddAttribute(194, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                        __builder2.OpenComponent<BSCol>(195);
                        __builder2.AddAttribute(196, "XS", "12");
                        __builder2.AddAttribute(197, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.OpenElement(198, "div");
                            __builder3.AddAttribute(199, "class", "card");
                            __builder3.AddMarkupContent(200, "<div class=\"card-header bg-primary text-white\">Details</div>\r\n                            ");
                            __builder3.OpenElement(201, "div");
                            __builder3.AddAttribute(202, "class", "card-body");
                            __builder3.OpenElement(203, "table");
                            __builder3.AddAttribute(204, "class", "table table-striped");
                            __builder3.OpenElement(205, "thead");
                            __builder3.OpenElement(206, "tr");
                            __builder3.AddMarkupContent(207, "<th scope=\"col\"></th>\r\n                                            ");
                            __builder3.OpenElement(208, "th");
                            __builder3.AddAttribute(209, "scope", "col");
                            __builder3.AddContent(210, "Name");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(211, "\r\n                                            ");
                            __builder3.OpenElement(212, "th");
                            __builder3.AddAttribute(213, "scope", "col");
                            __builder3.AddContent(214, "Value");
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(215, "\r\n                                    ");
                            __builder3.OpenElement(216, "tbody");
                            // Sorted by name, the same order used for the JSON details in
                            // OnParametersSetAsync.
                            foreach (var d in _auditDetail.Details.Where(d => d.PropertyType != AuditPropertyTypeCode.Json).OrderBy(p => p.Name).ToList())
                            {
                                __builder3.OpenElement(217, "tr");
                                __builder3.AddMarkupContent(218, "<td></td>\r\n                                                ");
                                __builder3.OpenElement(219, "td");
                                __builder3.AddContent(220, d.Name);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(221, "\r\n                                                ");
                                __builder3.OpenElement(222, "td");
                                __builder3.AddContent(223, d.Value);
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                            }
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }));
                    __builder.CloseComponent();
                }
                // details is null until a record has been loaded, so the null check comes before
                // Any.
                if ((details != null) && details.Any())
                {
                    // The map is emptied before the cards are built; its keys are detail indices,
                    // which are unique within a record, and a repeated key would make Add throw.
                    editors.Clear();
                    foreach (var detail in details)
                    {

                        __builder.OpenComponent<BSRow>(224);
                        __builder.AddAttribute(225, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                            __builder2.OpenComponent<BSCol>(226);
                            __builder2.AddAttribute(227, "XS", "12");
                            __builder2.AddAttribute(228, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                                // Each card fragment adds its index to editors when it runs;
                                // OnAfterRenderAsync later walks those keys to find the JSON value
                                // and the div id.
                                ElementReference json = new ElementReference();
                                editors.Add(detail.Item1, json);
                                __builder3.OpenElement(229, "div");
                                __builder3.AddAttribute(230, "class", "card");
                                __builder3.OpenElement(231, "div");
                                __builder3.AddAttribute(232, "class", "card-header bg-primary text-white");
                                __builder3.AddContent(233, detail.Item2.Name);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(234, "\r\n                                    ");
                                __builder3.OpenElement(235, "div");
                                __builder3.AddAttribute(236, "class", "card-body");
                                __builder3.OpenElement(237, "div");
                                // The id jsonEditor{index} is how OnAfterRenderAsync finds this
                                // div to host the editor for the same detail.
                                __builder3.AddAttribute(238, "id", $"jsonEditor{detail.Item1}");
                                __builder3.AddAttribute(239, "class", "bg-light");
                                // Reference capture for the editor div; the assignment goes to the
                                // local json variable, not to the editors map.
                                __builder3.AddElementReferenceCapture(240, (__value) => {json = __value;});
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                            }));
                            __builder2.CloseComponent();
                        }));
                        __builder.CloseComponent();
                    }


                }
            }
            // Closes the m-5 container opened at the start of the body.
            __builder.CloseElement();
            }
        }
    }
}
