using DevExpress.Blazor;
using BlazorStrap;
using FluentValidation;
using Flex.Client.Components.Framework;
using CurrieTechnologies.Razor.SweetAlert2;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Flex.Client.Components.Hardware.Mercury;

[Authorize]
partial class TemporaryDoorOverrideModal : LoadableComponent
{
    /// <summary>
    /// Sets unlocking options (ie. temporary open modes)
    /// </summary>
    private enum OverrideMode
    {
        /// <summary>
        /// Specifies a unlocking duration of minutes. The remaining
        /// 14 bits would indicate the length of that duration in minutes.
        /// </summary>
        Minutes = 0,

        /// <summary>
        /// Specifies an unlocking duration until a specific time today.
        /// The remaining 14 bits would represent the minutes since midnight.
        /// </summary>
        TimeOfDay = 1,

        /// <summary>
        /// Specifies change the state indefinitely. The remaining 14 bits
        /// will be ignored.
        /// </summary>
        Indefinite = 2,

        /// <summary>
        /// Specified a unlocking duration of seconds. The remaining
        /// 14 bits would indicate the length of that duration in seconds.
        /// </summary>
        Seconds = 3
    }

    /// <summary>
    /// The <see cref="BSModal"/> instance being controlled within the markup
    /// </summary>
    private BSModal? _modal = null!;

    [Inject]
    private IJSRuntime Runtime { get; set; } = null!;

    [Inject]
    private Services.Abstractions.IAlertMixins Mixins { get; set; } = null!;

    [Inject]
    private HttpClient HttpClient { get; set; } = null!;

    /// <summary>
    /// This <see cref="DoorMode"/> the user wants the target door to be in
    /// </summary>
    private Client.DataObjects.Hardware.Enumerations.DoorMode _mode = Client.DataObjects.Hardware.Enumerations.DoorMode.Unlocked;

    /// <summary>
    /// The <see cref="OverrideMode"/> that is currently selected.
    /// </summary>
    private OverrideMode _overrideMode = OverrideMode.Minutes;

    /// <summary>
    /// The number for the <see cref="OverrideMode.Minutes"/> or <see cref="OverrideMode.Seconds"/>
    /// </summary>
    private int _minutes = 1;

    /// <summary>
    /// The <see cref="DateTime"/> object if the user wants to use the <see cref="OverrideMode.TimeOfDay"/> mode.
    /// </summary>
    private DateTime TimeOfDay { get; set; } = DateTime.Today.AtNoon();

    /// <summary>
    /// The Mercury door
    /// </summary>
    [Parameter]
    public Client.DataObjects.Hardware.HardwareTreeItem Data { get; set; } = null!;

    /// <summary>
    /// Gets the time interval value for a specific <see cref="OverrideMode"/>
    /// </summary>
    /// <returns></returns>
    private int GetTimeInterval()
    {
        // The value packs the override mode into bits 14 and up and the interval into the low 14
        // bits, so the interval must stay within 0..16383; the Minutes spin edit caps at 16383 for
        // this reason.
        int timeInterval = 0;
        switch (_overrideMode)
        {
            case OverrideMode.Indefinite:
                timeInterval = 0;
                break;
            case OverrideMode.Minutes:
                timeInterval = _minutes;
                break;
            case OverrideMode.TimeOfDay:
                // Only the time part of TimeOfDay counts if the picked date is today; a date on
                // another day gives minutes outside 0..1439, and past 16383 they spill into the
                // mode bits. Example: 14:30 today gives 870.
                TimeSpan diff = TimeOfDay - DateTime.Today.AtMidnight();
                timeInterval = (int)diff.TotalMinutes;
                break;
            case OverrideMode.Seconds:
                // Seconds sends the length held in _minutes.
                timeInterval = _minutes;
                break;
        }
        // Example: TimeOfDay at 14:30 gives (1 << 14) | 870 = 16384 + 870 = 17254; Indefinite
        // gives 2 << 14 = 32768.
        return ((int)_overrideMode << 14) | timeInterval;
    }

    /// <summary>
    /// Saves the override modes in the Mercury Controller
    /// </summary>
    private async void Save()
    {
        // Data must be set before Save runs; a null Data throws here before anything is posted.
        var target = $"/api/v2/hardware/door/{Data.UniqueKey}/overridemode";

        // Save is async void, so an exception from the post is not observed by the caller and the
        // modal stays open.
        var result = await HttpClient.PostJSendAsync(target,
            new DataObjects.Hardware.OverrideModeOptions
            {
                DoorMode = _mode,
                Duration = GetTimeInterval()
            });

        if (result.IsSuccess())
        {
            Mixins.DisplayToast("Door mode changed successfully", icon: SweetAlertIcon.Success);
        }
        else
        {
            Mixins.DisplayToast($"Oops...", $"Something went wrong\r\n {result.Message}", icon: SweetAlertIcon.Warning);
        }
        // The modal closes on both success and failure, after the toast is shown.
        _modal!.Hide();
    }

    /// <summary>
    /// Shows the modal to the user.
    /// </summary>
    public void Show() => _modal!.Show();
}
