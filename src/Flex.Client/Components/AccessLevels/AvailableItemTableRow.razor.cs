/*
 * Renders one table row for an item that can be added to an access level group: an assign toggle,
 * the address, a typed description, and either a floor group picker or a time schedule picker.
 * BuildRenderTree chooses each control from Data's CanAssign, IsAssigned, State and elevator
 * flags. The buttons and pickers write straight back into Data, so the parent sees the edits on
 * the same object. AddStateButton and AddComboBox emit DevExpress components starting from a base
 * sequence number. EditRowColor picks the row's CSS class by comparing Data with the saved copy in
 * AccessLevel.Items.
 */
using System.Linq.Expressions;
using DevExpress.Blazor;
using Flex.ChangeTracking;
using Flex.Client.DataObjects.Hardware;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Flex.Client.Components.AccessLevels
{
    [Authorize]
    public class AvailableItemTableRow : ComponentBase
    {
        /// <summary>
        /// The row being shown and edited; the buttons, checkbox and combo boxes write to its
        /// State, IsDefault, FloorGroupKey and TimeScheduleKey.
        /// </summary>
        [Parameter] public AccessLevelGroupAvailableItem Data { get; set; }
        /// <summary>
        /// The saved group: EditRowColor looks up the stored copy of Data in its Items, and when
        /// AccessLevel is not null its DefaultTimeSchedule is used instead of the
        /// DefaultTimeSchedule parameter.
        /// </summary>
        [Parameter] public AccessLevelGroup AccessLevel { get; set; }
        /// <summary>
        /// Time schedule sets keyed by set key; a row's set is looked up by its TimeScheduleSetKey,
        /// or by DefaultSet's key when that is null.
        /// </summary>
        [Parameter] public Dictionary<Guid, TimeScheduleSet>? TimeSchedules { get; set; }
        [Parameter] public IEnumerable<Flex.Client.DataObjects.Hardware.Kone.FloorGroup>? KoneFloorGroups { get; set; }
        [Parameter] public IEnumerable<Flex.Client.DataObjects.Hardware.Mercury.FloorGroup>? MercuryFloorGroups { get; set; }
        [Parameter] public IEnumerable<Flex.Client.DataObjects.Hardware.ThyssenKrupp.FloorGroup>? TkeFloorGroups { get; set; }
        /// <summary>
        /// The set whose rows get the Default checkbox, and the fallback set key for rows with no
        /// TimeScheduleSetKey.
        /// </summary>
        [Parameter] public TimeScheduleSet DefaultSet { get; set; }
        [Parameter] public Guid? DefaultTimeSchedule { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Without Data nothing is emitted, not even an empty row.
            if (Data == null)
            {
                return;
            }

            builder.OpenElement(0, "tr");
            builder.AddAttribute(1, "class", EditRowColor());

            builder.OpenElement(2, "td");
            // Only a CanAssign of exactly true gives a toggle button; otherwise an assigned row
            // shows a fixed check mark and an unassigned row an empty cell.
            if (Data.CanAssign == true)
            {
                if (Data.IsAssigned)
                {
                    if (Data.State == EditState.Unchanged)
                    {
                        // Each AddStateButton call uses eight sequence numbers (base to base+7),
                        // so the bases 3, 11, 19 and 27 are eight apart and 35 is the next free
                        // number; a changed base must keep these ranges distinct. Clicking this
                        // check marks the saved assignment Deleted.
                        AddStateButton(builder, 3, ButtonRenderStyle.Success, "<span><i class=\"fa-duotone fa-check\"></i></span>", EditState.Deleted);
                    }
                    else if (Data.State == EditState.Deleted)
                    {
                        // Clicking again undoes the pending removal.
                        AddStateButton(builder, 11, ButtonRenderStyle.Danger, "<span><i class=\"fa-duotone fa-minus text-white\"></i></span>", EditState.Unchanged);
                    }
                }
                else if (Data.State == EditState.Unchanged)
                {
                    // An unassigned row toggles between Unchanged and Added with the same plus
                    // icon; any other State shows no button.
                    AddStateButton(builder, 19, ButtonRenderStyle.Info, "<span><i class=\"fa-duotone fa-plus text-white\"></i></span>", EditState.Added);
                }
                else if (Data.State == EditState.Added)
                {
                    AddStateButton(builder, 27, ButtonRenderStyle.Info, "<span><i class=\"fa-duotone fa-plus text-white\"></i></span>", EditState.Unchanged);
                }
            }
            else if (Data.IsAssigned)
            {
                builder.AddMarkupContent(35, "<span><i class=\"fa-duotone fa-check text-success w-100 pt-1 pb-1\" style=\"font-size: 1.25em\"></i></span>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n        ");

            builder.OpenElement(37, "td");
            builder.AddContent(38, Data.Address);
            builder.CloseElement();
            builder.AddMarkupContent(39, "\r\n        ");

            builder.OpenElement(40, "td");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "float-left pr-2");
            builder.OpenElement(43, "span");
            builder.AddContent(44, HardwareTreeItem.GetImage(Data.Type));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(45, "\r\n            ");
            builder.AddContent(46, Data.Description);
            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n        ");

            builder.OpenElement(48, "td");
            if (Data.CanAssign == true)
            {
                // Pending rows (Added or Deleted) get a picker only when the matching list is
                // present, while assigned rows always get one, even with a null list.
                bool isPending = Data.State == EditState.Added || Data.State == EditState.Deleted;
                if (Data.IsMercuryElevator)
                {
                    if (Data.IsAssigned || (isPending && MercuryFloorGroups != null))
                    {
                        // AddComboBox takes seven sequence numbers, hence the bases 49, 56, 63 and
                        // 70. Mercury groups are narrowed to the row's controller by matching
                        // ControllerKey with ParentKey; the TKE and Kone lists are passed whole.
                        AddComboBox<Flex.Client.DataObjects.Hardware.Mercury.FloorGroup>(builder, 49,
                            MercuryFloorGroups?.Where(p => p.ControllerKey == Data.ParentKey),
                            Data.FloorGroupKey, value => Data.FloorGroupKey = value, () => Data.FloorGroupKey);
                    }
                }
                else if (Data.IsTkeElevator)
                {
                    if (Data.IsAssigned || (isPending && TkeFloorGroups != null))
                    {
                        AddComboBox<Flex.Client.DataObjects.Hardware.ThyssenKrupp.FloorGroup>(builder, 56, TkeFloorGroups,
                            Data.FloorGroupKey, value => Data.FloorGroupKey = value, () => Data.FloorGroupKey);
                    }
                }
                else if (Data.IsKoneElevator)
                {
                    if (Data.IsAssigned || (isPending && KoneFloorGroups != null))
                    {
                        AddComboBox<Flex.Client.DataObjects.Hardware.Kone.FloorGroup>(builder, 63, KoneFloorGroups,
                            Data.FloorGroupKey, value => Data.FloorGroupKey = value, () => Data.FloorGroupKey);
                    }
                }
                else if (Data.IsAssigned || (isPending && DefaultSet != null))
                {
                    builder.OpenElement(70, "div");
                    builder.AddAttribute(71, "class", "row");
                    // An assigned row reaches this even if DefaultSet is null.
                    bool isDefaultSet = Data.TimeScheduleSetKey == DefaultSet?.UniqueKey;
                    // Only rows in DefaultSet get the checkbox; ticking it sets IsDefault and
                    // hides the schedule picker below.
                    if (isDefaultSet)
                    {
                        builder.OpenElement(72, "div");
                        builder.AddAttribute(73, "class", "col my-auto");
                        builder.OpenComponent<DxCheckBox<bool>>(74);
                        builder.AddAttribute(75, "Checked", (object)Data.IsDefault);
                        builder.AddAttribute(76, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => Data.IsDefault = value));
                        builder.AddAttribute(77, "CheckedExpression", (Expression<Func<bool>>)(() => Data.IsDefault));
                        builder.AddAttribute(78, "ChildContent", (RenderFragment)(content =>
                        {
                            if (Data.IsDefault)
                            {
                                content.AddMarkupContent(79, "<span>Follows Default Time Schedule</span>");
                            }
                            else
                            {
                                content.AddMarkupContent(80, "<span>Default</span>");
                            }
                        }));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    // Example: a row in DefaultSet with IsDefault true shows only the checkbox,
                    // and unticking it brings up a combo of DefaultSet's schedules. A row in
                    // another set shows that set's schedules with no checkbox. A set key missing
                    // from TimeSchedules shows no picker.
                    if (!(Data.IsDefault && isDefaultSet)
                        && TimeSchedules != null
                        && TimeSchedules.TryGetValue(Data.TimeScheduleSetKey ?? DefaultSet.UniqueKey, out var set))
                    {
                        builder.OpenElement(81, "div");
                        builder.AddAttribute(82, "class", "col");
                        builder.AddAttribute(83, "style", "flex-grow: 10;");
                        AddComboBox<TimeSchedule>(builder, 84, set.TimeSchedules,
                            Data.TimeScheduleKey, value => Data.TimeScheduleKey = value, () => Data.TimeScheduleKey);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            else if (Data.IsMercuryElevator)
            {
                // Read-only elevator rows show the chosen floor group's Description as text; an
                // unknown key or a missing list leaves the cell empty.
                if (Data.IsAssigned && Data.FloorGroupKey.HasValue && MercuryFloorGroups != null)
                {
                    var group = MercuryFloorGroups.FirstOrDefault(p => p.UniqueKey == Data.FloorGroupKey);
                    if (group != null)
                    {
                        builder.OpenElement(91, "span");
                        builder.AddContent(92, group.Description);
                        builder.CloseElement();
                    }
                }
            }
            else if (Data.IsTkeElevator)
            {
                if (Data.IsAssigned && Data.FloorGroupKey.HasValue && TkeFloorGroups != null)
                {
                    var group = TkeFloorGroups.FirstOrDefault(p => p.UniqueKey == Data.FloorGroupKey);
                    if (group != null)
                    {
                        builder.OpenElement(93, "span");
                        builder.AddContent(94, group.Description);
                        builder.CloseElement();
                    }
                }
            }
            else if (Data.IsKoneElevator)
            {
                if (Data.IsAssigned && Data.FloorGroupKey.HasValue && KoneFloorGroups != null)
                {
                    var group = KoneFloorGroups.FirstOrDefault(p => p.UniqueKey == Data.FloorGroupKey);
                    if (group != null)
                    {
                        builder.OpenElement(95, "span");
                        builder.AddContent(96, group.Description);
                        builder.CloseElement();
                    }
                }
            }
            else if (Data.IsAssigned)
            {
                // Read-only non-elevator rows show the schedule's name, found through the row's
                // set or through DefaultSet.
                if (Data.TimeScheduleKey.HasValue && TimeSchedules != null && DefaultSet != null
                    && TimeSchedules.TryGetValue(Data.TimeScheduleSetKey ?? DefaultSet.UniqueKey, out var set))
                {
                    var schedule = set.TimeSchedules.FirstOrDefault(p => p.UniqueKey == Data.TimeScheduleKey);
                    if (schedule != null)
                    {
                        Guid? defaultSchedule = AccessLevel != null ? AccessLevel.DefaultTimeSchedule : DefaultTimeSchedule;
                        // A star and "Default" replace the name, with the name kept as a tooltip,
                        // only when the schedule belongs to DefaultSet and is the group's default
                        // schedule.
                        if (schedule.Set == DefaultSet.UniqueKey && Data.TimeScheduleKey == defaultSchedule)
                        {
                            builder.OpenElement(97, "span");
                            builder.AddAttribute(98, "title", schedule.Description);
                            builder.AddMarkupContent(99, "<i class=\"fa-duotone fa-star\"></i> Default\r\n                                ");
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(100, "span");
                            builder.AddContent(101, schedule.Description);
                            builder.CloseElement();
                        }
                    }
                }
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Adds a text-style DxButton whose click sets Data.State to newState; the icon is inserted
        /// as raw markup. Uses sequence through sequence+7.
        /// </summary>
        private void AddStateButton(RenderTreeBuilder builder, int sequence, ButtonRenderStyle renderStyle, string iconMarkup, EditState newState)
        {
            builder.OpenComponent<DxButton>(sequence);
            builder.AddAttribute(sequence + 1, "CssClass", "shadow-none w-100");
            builder.AddAttribute(sequence + 2, "RenderStyle", renderStyle);
            builder.AddAttribute(sequence + 3, "RenderStyleMode", ButtonRenderStyleMode.Text);
            builder.AddAttribute(sequence + 4, "style", "font-size: 1.25em");
            builder.AddAttribute(sequence + 5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Data.State = newState; }));
            builder.AddAttribute(sequence + 6, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(sequence + 7, iconMarkup)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a DxComboBox that shows each item's Description and stores its UniqueKey as a
        /// Guid?, so every TItem is expected to have both properties. setValue writes the choice
        /// back into Data, and valueExpression names the bound property. Uses sequence through
        /// sequence+6.
        /// </summary>
        private void AddComboBox<TItem>(RenderTreeBuilder builder, int sequence, IEnumerable<TItem>? data, Guid? value, Action<Guid?> setValue, Expression<Func<Guid?>> valueExpression)
        {
            builder.OpenComponent<DxComboBox<TItem, Guid?>>(sequence);
            builder.AddAttribute(sequence + 1, "Data", data);
            builder.AddAttribute(sequence + 2, "TextFieldName", "Description");
            builder.AddAttribute(sequence + 3, "ValueFieldName", "UniqueKey");
            builder.AddAttribute(sequence + 4, "Value", value);
            builder.AddAttribute(sequence + 5, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, setValue));
            builder.AddAttribute(sequence + 6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns the row's CSS class, checked in this order: not assignable, elevator without a
        /// floor group, pending removal, pending add; returns null when none applies.
        /// </summary>
        private string EditRowColor()
        {
            if (Data.CanAssign != true)
            {
                return "disabled table-dark";
            }
            else
            {
                // DefaultSet is null when no time schedule set exists.
                if (DefaultSet?.UniqueKey != Data.TimeScheduleSetKey && Data.IsAnyElevator)
                {
                    // Only elevator rows outside DefaultSet are checked here. A row missing from
                    // the saved group, or any row when there is no AccessLevel, is red only while
                    // Added without a floor group. A saved row is amber when its stored copy has
                    // no floor group, whatever the current edit.
                    var savedItem = AccessLevel?.Items.FirstOrDefault(p => p.UniqueKey == Data.UniqueKey);
                    if (savedItem == null)
                    {
                        if (Data.State == EditState.Added && Data.FloorGroupKey == null)
                        {
                            return "table-danger";
                        }
                    }
                    else
                    {
                        if (savedItem.FloorGroupKey == null)
                        {
                            return "table-warning";
                        }
                    }
                }
                // Example: a saved, assigned non-elevator row marked Deleted gets bg-red-2;
                // clicking the minus sets State back to Unchanged, and the next render returns
                // null.
                if (Data.IsAssigned && Data.State == EditState.Deleted)
                {
                    return "bg-red-2";
                }
                else if (!(Data.IsAssigned) && Data.State == EditState.Added)
                {
                    return "bg-blue-4";
                }
            }
            return null;
        }
    }
}
