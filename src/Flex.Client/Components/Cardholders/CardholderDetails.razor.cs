/*
 * Backs a cardholder detail form by loading settings and lookup lists for companies, departments,
 * locations, sites and titles from cached storage. OnInitializedAsync fills these lists between
 * LoadState's start and finish calls. ShowEntryModal hands one of four lookup lists to an
 * entry-editing modal, and EntryChanged takes the modal's result, replaces that list and sets the
 * matching field on Data. SelectedCardholderType and CustomLabel both read Settings, so Settings
 * must come from the parameter or from initialization before they run.
 */
using BlazorStrap;
using DevExpress.Blazor;
using Flex.API.DataObjects;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Settings;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Company = Flex.Client.DataObjects.CardholderDetails.Company;
using Cardholder = Flex.Client.DataObjects.CardholderDetails.Cardholder;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Flex.Client.Components.Cardholders
{
    [Authorize]
    public partial class CardholderDetails : LoadableComponent
    {
        [Parameter]
        public Cardholder Data { get; set; }

        [Parameter]
        public bool Visible { get; set; }

        [Parameter]
        public Settings Settings { get; set; }

        [CascadingParameter(Name = "EditMode")]
        public bool EditMode { get; set; }

        [Inject]
        private IStorageCaching Storage { get; set; }

        [Inject]
        private HttpClient HttpClient { get; set; }

        private EditDraravanEntries EditEntriesModal;
        private bool moreOptionsShowing;
        /// <summary>
        /// Lookup arrays filled during initialization. The department, location, site and title
        /// arrays are later replaced whole by EntryChanged, never edited in place.
        /// </summary>
        private Company[] companyList;
        private SiteEntry[] siteList;
        private TitleEntry[] titleList;
        private LocationEntry[] locationList;
        private DepartmentEntry[] departmentList;

        /// <summary>
        /// The getter returns the type whose UniqueId equals Data.CardholderType, else the first
        /// configured type; First throws if Settings.CardholderTypes is empty. The setter stores
        /// only the id on Data and queues a re-render.
        /// </summary>
        public CardholderType SelectedCardholderType { get => Settings.CardholderTypes.FirstOrDefault(p => p.UniqueId == Data.CardholderType) ?? Settings.CardholderTypes.First(); set { Data.CardholderType = value.UniqueId; InvokeAsync(StateHasChanged); } }

        protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();
            LoadState.LoadingStarted();

            // A Settings value passed by the parent is kept; storage is read only when none was
            // supplied.
            if (Settings is null)
            {
                Settings = await Storage.Retrieve<Settings>();
            }

            // Each list is awaited in turn, so all five are loaded before LoadingFinished marks
            // the component ready.
            companyList = await Storage.Retrieve<Company[]>();
            departmentList = await Storage.Retrieve<DepartmentEntry[]>();
            locationList = await Storage.Retrieve<LocationEntry[]>();
            siteList = await Storage.Retrieve<SiteEntry[]>();
            titleList = await Storage.Retrieve<TitleEntry[]>();
            LoadState.LoadingFinished();
        }

        /// <summary>
        /// For the edited category, each item in args.Values is copied (Key, Order, Value) into
        /// that category's entry type, and args.Value goes onto the matching Data field. Any other
        /// category changes nothing but still re-renders.
        /// </summary>
        async Task EntryChanged(EditDraravanEntries.EventArgs args)
        {
            switch (args.Category) {
                case DraravanEntryCategory.Department:
                    departmentList = args.Values.Select(p => new DepartmentEntry { Key = p.Key, Order = p.Order, Value = p.Value }).ToArray();
                    Data.Department = args.Value;
                    break;
                case DraravanEntryCategory.Location:
                    locationList = args.Values.Select(p => new LocationEntry { Key = p.Key, Order = p.Order, Value = p.Value }).ToArray();
                    Data.Location = args.Value;
                    break;
                case DraravanEntryCategory.Site:
                    siteList = args.Values.Select(p => new SiteEntry { Key = p.Key, Order = p.Order, Value = p.Value }).ToArray();
                    Data.Site = args.Value;
                    break;
                case DraravanEntryCategory.Title:
                    titleList = args.Values.Select(p => new TitleEntry { Key = p.Key, Order = p.Order, Value = p.Value }).ToArray();
                    Data.Title = args.Value;
                    break;
            }
            await InvokeAsync(StateHasChanged);
        }

        public async Task ShowEntryModal(DraravanEntryCategory category, bool adding)
        {
            // The category is set on the modal before it is shown with that category's list.
            EditEntriesModal.Category = category;
            switch (category) {
                case DraravanEntryCategory.Department:
                    // OfType keeps only elements that are DraravanEntry, and ToList passes the
                    // modal a new list instead of the stored array.
                    EditEntriesModal.Show(departmentList.OfType<DraravanEntry>().ToList(), adding);
                    break;
                case DraravanEntryCategory.Location:
                    EditEntriesModal.Show(locationList.OfType<DraravanEntry>().ToList(), adding);
                    break;
                case DraravanEntryCategory.Site:
                    EditEntriesModal.Show(siteList.OfType<DraravanEntry>().ToList(), adding);
                    break;
                case DraravanEntryCategory.Title:
                    EditEntriesModal.Show(titleList.OfType<DraravanEntry>().ToList(), adding);
                    break;
            }
        }

        /// <summary>
        /// Numbers 1 to 3 have separate text and value names; 4 to 16 exist only as text names, so
        /// isString is ignored there. Any other number returns the generic label. For example,
        /// CustomLabel(2, false) with no configured names gives "Custom Value 2".
        /// </summary>
        private string CustomLabel(int number, bool isString)
        {
            var customPersonField = Settings.CustomPersonField;
            // With segregation on, the tenant keyed by Data.TenantId (0 when Data or the id is
            // null) supplies its own field names if it has any; otherwise the global set stays.
            if (Settings.Segregation.UsesSegregation == true && Settings.Tenants.TryGetValue(Data?.TenantId ?? 0, out var tenant))
                customPersonField = tenant.CustomPersonField ?? customPersonField;
            var label = $"Custom {(isString ? "Text" : "Value")} {number}";

            if (customPersonField is null)
                return label;

            var value = number switch {
                1 => isString ? customPersonField.Field1 : customPersonField.Value1,
                2 => isString ? customPersonField.Field2 : customPersonField.Value2,
                3 => isString ? customPersonField.Field3 : customPersonField.Value3,
                4 => customPersonField.Field4,
                5 => customPersonField.Field5,
                6 => customPersonField.Field6,
                7 => customPersonField.Field7,
                8 => customPersonField.Field8,
                9 => customPersonField.Field9,
                10 => customPersonField.Field10,
                11 => customPersonField.Field11,
                12 => customPersonField.Field12,
                13 => customPersonField.Field13,
                14 => customPersonField.Field14,
                15 => customPersonField.Field15,
                16 => customPersonField.Field16,
                _ => label
            };

            // A null or empty configured name falls back to the generic label, so the result is
            // never empty.
            if (!string.IsNullOrEmpty(value))
                return value;

            return label;
        }
    }
}
