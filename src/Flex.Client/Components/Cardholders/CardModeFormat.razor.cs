/*
 * Renders the credential section of a cardholder form as a Blazor component, building its render
 * tree by hand instead of from markup. On initialization it loads card formats and settings from
 * the storage cache and reads license entries to decide whether the card format and facility code
 * layouts apply. BuildRenderTree then picks one layout from the credential's mode, that decision
 * and whether a GSA credential string is present. Each field is wrapped in a RightsFormItem that
 * carries a user right, an editable template and a read-only template, and InsertMode and EditMode
 * decide which fields can be edited. Most edits to facility code, hot stamp or issue code run
 * CalculateCardNumber, which rewrites Data.CardNumber in place from the selected mode's
 * multiplier, and changing the mode in the combo box runs UpdateModeValues to move values between
 * the fields.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Flex.Client.Services.Abstractions;
using Flex.Client.Services;
using Flex.Client.DataObjects.Hardware;
using System.Net.Http;
using Flex.Client.DataObjects.Settings;
using Flex.Client.DataObjects.Hardware.Assa;
using Flex.Client.DataObjects.Privileges;
using CardMode = Flex.API.DataObjects.CardMode;
using Flex.Client.Components.Shared;

namespace Flex.Client.Components.Cardholders
{
    /// <summary>
    /// Requires an authorized user through the Authorize attribute. State is loaded once in
    /// OnInitializedAsync, and Blazor can render after that method's first await, so the render
    /// guard must handle fields that are still null.
    /// </summary>
    [Authorize]
    public class CardModeFormat : ComponentBase
    {
        #region fields

        /// <summary>
        /// Card formats from the storage cache, used by the card format combo box and by
        /// SelectedCardFormat; null until OnInitializedAsync has retrieved them.
        /// </summary>
        private CardFormat[] _cardFormats;
        private AssaCardFormat[] _assaCardFormats;
        /// <summary>
        /// True when the Schindler or NDE license entry is positive or the settings force facility
        /// code use; together with Data.Mode it selects one of the four mode layouts.
        /// </summary>
        private bool _showExternalCardFormats;
        private bool _showAssaCardFormats;
        /// <summary>
        /// Settings from the storage cache, holding the card mode list and the default mode for new
        /// credentials; null until loading ends, which is why BuildRenderTree checks it.
        /// </summary>
        private Settings _settings;
        /// <summary>
        /// Mode recorded by the last UpdateModeValues run that changed something. It starts null,
        /// which the lifted comparison treats as not greater than zero, so the first mode change
        /// takes the path for a previous mode of zero.
        /// </summary>
        private int? _previousCardMode;

        #endregion
        #region overridden methods

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The checks run left to right, so Data and _settings are known to be non-null before
            // SelectedCardMode reads them; if no card mode matches, nothing at all is rendered.
            if (Data != null && License != null && _settings is not null && SelectedCardMode is not null)
            {
                // PIV credentials get no mode row.
                if (!PivGrid)
                {
                    // The mode can only be chosen while inserting; the second read-only fragment
                    // goes to RightsFormItem as its DisabledTemplate.
                    RenderFormItem(__builder, 0, "Mode", 12, true, UserRights.CardField5,
                        builder =>
                        {
                            if (InsertMode)
                            {
                                RenderModeComboBox(builder, 0);
                                return;
                            }
                            RenderReadOnly(builder, 10, SelectedCardMode.Description);
                        },
                        builder => RenderReadOnly(builder, 0, SelectedCardMode.Description));
                }

                // Mode 0 without external card formats shows plain credential, issue and hot stamp
                // fields. CalculateCardNumber returns at once when Mode is 0, so its calls here
                // leave the typed credential number unchanged.
                if (AutoModeGrid)
                {
                    // Item sequences step by 10 because RenderFormItem uses sequence through
                    // sequence plus 6. Inside each fragment the editor starts at 0 and the
                    // read-only view at 10, so the two branches never share sequence numbers.
                    RenderFormItem(__builder, 10, "Credential", 12, true, UserRights.CardField1,
                        builder =>
                        {
                            if (InsertMode)
                            {
                                RenderSpinEditField(builder, 0, Data.CardNumber, () => Data.CardNumber, p => { Data.CardNumber = p; CalculateCardNumber(); });
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.CardNumber);
                        },
                        builder => RenderReadOnly(builder, 0, Data.CardNumber));
                    RenderFormItem(__builder, 20, "Issue", 12, false, UserRights.CardField3,
                        builder =>
                        {
                            // Issue code stays editable in edit mode as well, unlike credential
                            // and hot stamp, which can only be set while inserting.
                            if (InsertMode || EditMode)
                            {
                                RenderSpinEditField(builder, 0, Data.IssueCode, () => Data.IssueCode, p => Data.IssueCode = p);
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.IssueCode);
                        },
                        builder => RenderReadOnly(builder, 0, Data.IssueCode));
                    RenderFormItem(__builder, 30, "Hot Stamp", 12, true, UserRights.CardField2,
                        builder =>
                        {
                            if (InsertMode)
                            {
                                RenderSpinEditField(builder, 0, Data.HotStamp, () => Data.HotStamp, p => { Data.HotStamp = p; CalculateCardNumber(); });
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.HotStamp);
                        },
                        builder => RenderReadOnly(builder, 0, Data.HotStamp));
                    return;
                }


                // Mode 0 with external card formats puts a card format picker and a facility code
                // field ahead of the same three fields.
                if (AutoModeGridCardFormats)
                {
                    RenderFormItem(__builder, 40, "Card Format", 6, true, UserRights.CardField40,
                        builder =>
                        {
                            if (InsertMode || EditMode)
                            {
                                RenderCardFormatComboBox(builder, 0);
                                return;
                            }
                            RenderReadOnly(builder, 10, SelectedCardFormat?.Description);
                        },
                        builder => RenderReadOnly(builder, 0, SelectedCardFormat?.Description));
                    RenderFormItem(__builder, 50, "Facility Code", 6, false, UserRights.CardField5,
                        builder =>
                        {
                            if (InsertMode || EditMode)
                            {
                                RenderSpinEditField(builder, 0, Data.FacilityCode, () => Data.FacilityCode, p => { Data.FacilityCode = p; CalculateCardNumber(); });
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.FacilityCode);
                        },
                        builder => RenderReadOnly(builder, 0, Data.FacilityCode));
                    RenderFormItem(__builder, 60, "Credential", 12, false, UserRights.CardField1,
                        builder =>
                        {
                            if (InsertMode)
                            {
                                RenderSpinEditField(builder, 0, Data.CardNumber, () => Data.CardNumber, p => { Data.CardNumber = p; CalculateCardNumber(); });
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.CardNumber);
                        },
                        builder => RenderReadOnly(builder, 0, Data.CardNumber));
                    RenderFormItem(__builder, 70, "Issue", 12, false, UserRights.CardField3,
                        builder =>
                        {
                            if (InsertMode || EditMode)
                            {
                                RenderSpinEditField(builder, 0, Data.IssueCode, () => Data.IssueCode, p => { Data.IssueCode = p; CalculateCardNumber(); });
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.IssueCode);
                        },
                        builder => RenderReadOnly(builder, 0, Data.IssueCode));
                    RenderFormItem(__builder, 80, "Hot Stamp", 12, true, UserRights.CardField2,
                        builder =>
                        {
                            if (InsertMode)
                            {
                                RenderSpinEditField(builder, 0, Data.HotStamp, () => Data.HotStamp, p => { Data.HotStamp = p; CalculateCardNumber(); });
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.HotStamp);
                        },
                        builder => RenderReadOnly(builder, 0, Data.HotStamp));
                    return;
                }


                // Positive modes derive the credential from facility code and card, so in this
                // layout the credential row is always read-only.
                if (MultiModeGrid)
                {
                    // No column span and no disabled template are passed, so neither attribute is
                    // set on this item.
                    RenderFormItem(__builder, 90, "Facility Code", null, true, UserRights.CardField5,
                        builder =>
                        {
                            if (InsertMode)
                            {
                                RenderSpinEditField(builder, 0, Data.FacilityCode, () => Data.FacilityCode, p => { Data.FacilityCode = p; CalculateCardNumber(); });
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.FacilityCode);
                        },
                        null);
                    RenderFormItem(__builder, 100, "Card", null, false, UserRights.CardField2,
                        builder =>
                        {
                            if (InsertMode)
                            {
                                RenderSpinEditField(builder, 0, Data.HotStamp, () => Data.HotStamp, p => { Data.HotStamp = p; CalculateCardNumber(); });
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.HotStamp);
                        },
                        builder => RenderReadOnly(builder, 0, Data.HotStamp));
                    RenderFormItem(__builder, 110, "Credential", 12, true, UserRights.CardField1,
                        builder => RenderReadOnly(builder, 0, Data.CardNumber),
                        builder => RenderReadOnly(builder, 0, Data.CardNumber));
                    return;
                }


                // Positive mode with external card formats: card format and facility code stay
                // editable in edit mode, and each facility code change recomputes the credential.
                if (MultiModeGridCardFormats)
                {
                    RenderFormItem(__builder, 120, "Card Format", 6, true, UserRights.CardField40,
                        builder =>
                        {
                            if (InsertMode || EditMode)
                            {
                                RenderCardFormatComboBox(builder, 0);
                                return;
                            }
                            RenderReadOnly(builder, 10, SelectedCardFormat?.Description);
                        },
                        builder => RenderReadOnly(builder, 0, SelectedCardFormat?.Description));
                    RenderFormItem(__builder, 130, "Facility Code", 6, false, UserRights.CardField5,
                        builder =>
                        {
                            if (InsertMode || EditMode)
                            {
                                RenderSpinEditField(builder, 0, Data.FacilityCode, () => Data.FacilityCode, p => { Data.FacilityCode = p; CalculateCardNumber(); });
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.FacilityCode);
                        },
                        builder => RenderReadOnly(builder, 0, Data.FacilityCode));
                    RenderFormItem(__builder, 140, "Card", 12, false, UserRights.CardField2,
                        builder =>
                        {
                            if (InsertMode)
                            {
                                RenderSpinEditField(builder, 0, Data.HotStamp, () => Data.HotStamp, p => { Data.HotStamp = p; CalculateCardNumber(); });
                                return;
                            }
                            RenderReadOnly(builder, 10, Data.HotStamp);
                        },
                        builder => RenderReadOnly(builder, 0, Data.HotStamp));
                    RenderFormItem(__builder, 150, "Credential", 12, true, UserRights.CardField1,
                        builder => RenderReadOnly(builder, 0, Data.CardNumber),
                        builder => RenderReadOnly(builder, 0, Data.CardNumber));
                    return;
                }


                // Reached only when Mode is null or negative, because every other mode value
                // returns from one of the branches above.
                if (PivGrid)
                {
                    // No right is passed, so RenderFormItem omits the Right attribute for these
                    // read-only PIV rows.
                    RenderFormItem(__builder, 160, "Credential", 12, true, null,
                        builder => RenderReadOnly(builder, 0, PivCredential),
                        builder => RenderReadOnly(builder, 0, PivCredential));
                    RenderFormItem(__builder, 170, "Agency Code", 12, true, null,
                        builder => RenderReadOnly(builder, 0, AgencyCode),
                        builder => RenderReadOnly(builder, 0, AgencyCode));
                    RenderFormItem(__builder, 180, "System Code", 12, true, null,
                        builder => RenderReadOnly(builder, 0, SystemCode),
                        builder => RenderReadOnly(builder, 0, SystemCode));
                    return;
                }
            }
        }

        #endregion
        #region properties

        /// <summary>
        /// The credential being shown. The editors and CalculateCardNumber write its Mode,
        /// HotStamp, FacilityCode, CardNumber and CredentialFormat directly, and because it is a
        /// reference type the parent's instance changes with them.
        /// </summary>
        [Parameter]
        public Flex.Client.DataObjects.CardholderDetails.Credential Data { get; set; }

        /// <summary>
        /// True while a new credential is being created; it enables the mode, credential, hot stamp
        /// and card editors.
        /// </summary>
        [Parameter]
        public bool InsertMode { get; set; }

        /// <summary>
        /// True while an existing credential is edited. Only issue code, card format and facility
        /// code stay editable then, and facility code only in the card format layouts.
        /// </summary>
        [Parameter]
        public bool EditMode { get; set; }

        /// <summary>
        /// License entries looked up by name in OnInitializedAsync; BuildRenderTree renders nothing
        /// while this is null.
        /// </summary>
        [CascadingParameter]
        public Flex.Common.License.DRARAVANFusion License { get; set; }

        /// <summary>
        /// Mode values map to layouts as follows: 0 gives the auto layouts and values above 0 give
        /// the multi layouts, each split by _showExternalCardFormats. A null or negative mode
        /// matches none of the four.
        /// </summary>
        private bool AutoModeGrid
        {
            get
            {
                return Data.Mode == 0 && _showExternalCardFormats == false;
            }
        }

        private bool AutoModeGridCardFormats
        {
            get
            {
                return Data.Mode == 0 && _showExternalCardFormats == true;
                //this show card formats
            }
        }

        private bool MultiModeGrid
        {
            get
            {
                return Data.Mode > 0 && _showExternalCardFormats == false;
                //this shows simple fac code/credential
            }
        }

        private bool MultiModeGridCardFormats
        {
            get
            {
                return Data.Mode > 0 && _showExternalCardFormats == true;
            }
        }

        /// <summary>
        /// Any non-empty GSA credential string counts as PIV. That hides the mode row and supplies
        /// the three parsed codes below.
        /// </summary>
        private bool PivGrid
        {
            get
            {
                return string.IsNullOrEmpty(Data.GsaCredential) == false;
            }
        }

        /// <summary>
        /// Looks up the card mode by Data.Mode, falling back to the settings' default for new
        /// credentials and then to 0. For example, a null mode with a default of 2 selects the mode
        /// whose UniqueKey is 2. Returns null when no mode has that key.
        /// </summary>
        private CardMode SelectedCardMode
        {
            get
            {
                return _settings.CardModes.FirstOrDefault(p => p.UniqueKey == (Data.Mode ?? _settings.NewCredential.DefaultCardMode ?? 0));
            }
        }

        /// <summary>
        /// A missing credential or a format of 0 or less maps to the format whose CredentialType is
        /// 0. Otherwise it returns the format with a matching CredentialType, or null if none
        /// matches, which the read-only views handle through the null-conditional Description.
        /// </summary>
        private CardFormat SelectedCardFormat
        {
            get
            {
                if (Data == null || Data.CredentialFormat <= 0)
                {
                    return _cardFormats.FirstOrDefault(p => p.CredentialType == 0);
                }

                return _cardFormats.FirstOrDefault(p => p.CredentialType == Data.CredentialFormat);
            }
        }

        [Inject]
        private IStorageCaching Storage { get; set; }

        [Inject]
        private HttpClient HttpClient { get; set; }

        /// <summary>
        /// The GSA string is split at fixed positions: characters 0 to 3 give the agency code, 4 to
        /// 7 the system code and 8 to 13 the credential. So "12345678901234" yields 1234, 5678 and
        /// 901234, and text that does not parse as an int yields 0.
        /// </summary>
        private int AgencyCode
        {
            get
            {
                int code;
                if (PivGrid && int.TryParse(Data.GsaCredential.Substring(0, 4), out code))
                {
                    return code;
                }

                return 0;
            }
        }

        private int SystemCode
        {
            get
            {
                int code;
                if (PivGrid && int.TryParse(Data.GsaCredential.Substring(4, 4), out code))
                {
                    return code;
                }

                return 0;
            }
        }

        private int PivCredential
        {
            get
            {
                int code;
                if (PivGrid && int.TryParse(Data.GsaCredential.Substring(8, 6), out code))
                {
                    return code;
                }

                return 0;
            }
        }

        #endregion
        #region overridden methods

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // _settings must be loaded before the license flags below, which read
            // ForceFacilityCodeUse from it.
            _cardFormats = await Storage.Retrieve<CardFormat[]>();
            _assaCardFormats = await Storage.Retrieve<AssaCardFormat[]>();
            _settings = await Storage.Retrieve<Settings>();

            // Each license entry may be absent; a null entry or a value of 0 or less leaves its
            // feature off.
            var assa = License["DoorsASSA"];
            var nde = License["DoorsNDE"];
            var schindler = License["Schindler"];
            // Comparing to true makes a null setting count as false.
            var forceFacilityCodeUse = _settings.ForceFacilityCodeUse == true;

            _showAssaCardFormats = assa != null && assa.AsInt32 > 0;

            // && binds tighter than ||, so this reads as Schindler licensed, or NDE licensed, or
            // facility codes forced; any one of them enables the card format layouts.
            _showExternalCardFormats = schindler != null && schindler.AsInt32 > 0 || nde != null && nde.AsInt32 > 0 || forceFacilityCodeUse;
        }

        #endregion
        #region methods

        /// <summary>
        /// Emits one RightsFormItem using seven consecutive sequence numbers starting at the given
        /// one, which is why callers space items by 10. The fragments ignore the template context
        /// and are wrapped as RenderFragment&lt;object&gt;. Column span, right and disabled
        /// template are optional and are not set at all when null.
        /// </summary>
        private static void RenderFormItem(RenderTreeBuilder builder, int sequence, string caption, int? colSpanMd, bool beginRow, UserRights? right, RenderFragment template, RenderFragment disabledTemplate)
        {
            builder.OpenComponent<RightsFormItem>(sequence);
            builder.AddAttribute(sequence + 1, "Caption", caption);
            if (colSpanMd.HasValue)
            {
                builder.AddAttribute(sequence + 2, "ColSpanMd", colSpanMd.Value);
            }
            builder.AddAttribute(sequence + 3, "BeginRow", beginRow);
            if (right.HasValue)
            {
                builder.AddAttribute(sequence + 4, "Right", right.Value);
            }
            builder.AddAttribute(sequence + 5, "Template", (RenderFragment<object>)(context => template));
            if (disabledTemplate != null)
            {
                builder.AddAttribute(sequence + 6, "DisabledTemplate", (RenderFragment<object>)(context => disabledTemplate));
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a ReadOnly component whose type argument follows the passed value, using two
        /// sequence numbers.
        /// </summary>
        private static void RenderReadOnly<TValue>(RenderTreeBuilder builder, int sequence, TValue value)
        {
            builder.OpenComponent<ReadOnly<TValue>>(sequence);
            builder.AddAttribute(sequence + 1, "DisplayValue", value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps a DevExpress spin editor and its validation message in a full-width paragraph,
        /// using eight sequence numbers. The same value expression drives the editor binding and
        /// the ValidationMessage's For, so messages attach to the bound model field. ValueChanged
        /// is an EventCallback bound to this component, so Blazor re-renders it after the callback,
        /// and the view shows a recalculated credential.
        /// </summary>
        private void RenderSpinEditField<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Expression<Func<TValue>> valueExpression, Action<TValue> valueChanged)
        {
            builder.OpenElement(sequence, "p");
            builder.AddAttribute(sequence + 1, "class", "w-100");
            builder.OpenComponent<DxSpinEdit<TValue>>(sequence + 2);
            builder.AddAttribute(sequence + 3, "Value", value);
            builder.AddAttribute(sequence + 4, "ValueExpression", valueExpression);
            builder.AddAttribute(sequence + 5, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<TValue>>(sequence + 6);
            builder.AddAttribute(sequence + 7, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Offers the configured card modes by Description and binds the chosen UniqueKey into
        /// Data.Mode. SelectedItemChanged runs UpdateModeValues, which moves values between hot
        /// stamp, credential and facility code when the mode changes.
        /// </summary>
        private void RenderModeComboBox(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<DxComboBox<CardMode, int?>>(sequence);
            builder.AddAttribute(sequence + 1, "Data", _settings.CardModes);
            builder.AddAttribute(sequence + 2, "TextFieldName", "Description");
            builder.AddAttribute(sequence + 3, "ValueFieldName", "UniqueKey");
            builder.AddAttribute(sequence + 4, "SelectedItemChanged", new Action<CardMode>(p => UpdateModeValues()));
            builder.AddAttribute(sequence + 5, "Value", Data.Mode);
            builder.AddAttribute(sequence + 6, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => Data.Mode = value));
            builder.AddAttribute(sequence + 7, "ValueExpression", (Expression<Func<int?>>)(() => Data.Mode));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lists the cached card formats and binds the chosen CredentialType into
        /// Data.CredentialFormat. Choosing a format resets the facility code to that format's
        /// default, or to 0 when the selection is cleared; the credential number is not
        /// recalculated here.
        /// </summary>
        private void RenderCardFormatComboBox(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<DxComboBox<CardFormat, int>>(sequence);
            builder.AddAttribute(sequence + 1, "Data", _cardFormats);
            builder.AddAttribute(sequence + 2, "TextFieldName", "Description");
            builder.AddAttribute(sequence + 3, "ValueFieldName", "CredentialType");
            builder.AddAttribute(sequence + 4, "SelectedItemChanged", new Action<CardFormat>(p => Data.FacilityCode = p?.DefaultFacilityCode ?? 0));
            builder.AddAttribute(sequence + 5, "Value", Data.CredentialFormat);
            builder.AddAttribute(sequence + 6, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Data.CredentialFormat = value));
            builder.AddAttribute(sequence + 7, "ValueExpression", (Expression<Func<int>>)(() => Data.CredentialFormat));
            builder.CloseComponent();
        }

        private void UpdateModeValues()
        {
            // Acts only when the mode differs from the one recorded last time, so reselecting the
            // same mode keeps the values the user entered.
            if (_previousCardMode != Data.Mode)
            {
                // Leaving a positive mode: the hot stamp becomes the credential number.
                // Recalculation then rebuilds it if the new mode is positive, or leaves it equal
                // to the hot stamp if the new mode is 0.
                if (_previousCardMode > 0)
                {
                    Data.CardNumber = Data.HotStamp;
                    CalculateCardNumber();
                }
                else
                {
                    // Coming from mode 0 or no mode: a credential number typed with no hot stamp
                    // moves into the hot stamp, and the facility code is cleared. For example,
                    // CardNumber 500 with HotStamp 0 becomes HotStamp 500, and under a positive
                    // mode CardNumber works out to 500 again.
                    if (Data.HotStamp == 0 && Data.CardNumber > 0)
                    {
                        Data.HotStamp = Data.CardNumber;
                    }
                    Data.FacilityCode = 0;
                    CalculateCardNumber();
                }
                _previousCardMode = Data.Mode;
            }
        }

        /// <summary>
        /// we do need to do calculation for cardnumber here
        /// because the CalculateCardNumber in this.Data is old in the 
        /// parent component
        /// </summary>
        private void CalculateCardNumber()
        {
            // Mode 0 keeps the credential exactly as typed, and a hot stamp below 1 leaves the
            // previous credential in place.
            if (Data.Mode == 0) return;
            if (Data.HotStamp < 1) return;

            // Convert.ToUInt64 throws OverflowException on a negative number, so a negative
            // facility code is raised to 0 first.
            if (Data.FacilityCode < 0)
            {
                Data.FacilityCode = 0;
            }

            // If the mode is not in the settings list, the credential number is left unchanged.
            var mode = _settings.CardModes.FirstOrDefault(p => p.UniqueKey == Data.Mode);
            if (mode != null)
            {
                // Credential equals multiplier times facility code plus hot stamp; with multiplier
                // 100000, facility code 12 and hot stamp 345 the result is 1200345.
                Data.CardNumber = Convert.ToUInt64(mode.Multiplier) * Convert.ToUInt64(Data.FacilityCode) + Data.HotStamp;
            }
        }


        #endregion
    }
}
