/*
 * Renders Flex client pages and components with bUnit against fake HTTP and storage services, then
 * checks what they show and which requests they send. The constructor configures the client
 * program, puts JS interop in loose mode and registers the progress indicator. Each test then adds
 * its own HttpClient over a FakeHandler and a FakeStorage seeded with a user and lookup data
 * before it renders. User builds a UserInfo from JSON holding one boolean right for each name
 * given, and Popup answers SweetAlert2 dialogs so that confirmations can be driven from the test.
 */
extern alias client;
using System.Net;
using Bunit;
using DevExpress.Blazor;
using client::Flex.Client.Components.Cardholders;
using client::Flex.Client.Components.ProgressIndicator;
using client::Flex.Client.DataObjects.CardholderDetails;
using client::Flex.Client.DataObjects.Hardware;
using client::Flex.Client.DataObjects.Privileges;
using client::Flex.Client.Services;
using client::Flex.Client.Services.Abstractions;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Xunit;
using AlarmsPage = client::Flex.Client.Pages.Alarms.Index;
using CardMode = client::Flex.API.DataObjects.CardMode;
using DirectCommandCard = client::Flex.Client.Pages.Commands.DirectCommandCard;

namespace Flex.Client.Tests;

/// <summary>Pages rendered against a fake API.</summary>
public class PageTests : BunitContext
{
    public PageTests()
    {
        // Configure runs before anything is rendered. Loose mode returns default values for any JS
        // call that no test has set up.
        ClientProgram.Configure();
        JSInterop.Mode = JSRuntimeMode.Loose;
        client::Microsoft.Extensions.DependencyInjection.IServiceCollectionExtensions.AddProgressIndicator(Services);
    }

    /// <summary>
    /// Each name becomes an entry with that right, type boolean and value true. User() with no
    /// names gives an empty rights list; User("ViewHardware") gives one entry.
    /// </summary>
    private static UserInfo User(params string[] rights) => JsonConvert.DeserializeObject<UserInfo>(
        "{\"rights\":[" + string.Join(",", rights.Select(p => $"{{\"right\":\"{p}\",\"type\":\"boolean\",\"value\":true}}")) + "]}")!;

    [Fact]
    public void TheAlarmPageListsTheServersAlarms()
    {
        // One alarm with priority 2, count 3 and event description id 12. The storage below
        // supplies description 12, so the page can name the event.
        var handler = new FakeHandler(_ => (HttpStatusCode.OK, FakeHandler.Success(
            "[{\"uniqueId\":5,\"eventDescriptionId\":12,\"priority\":2,\"count\":3,\"status\":\"alarm\",\"hardwareAddress\":\"1.2.3\",\"hardwareDescription\":\"Front door\"}]")));
        Services.AddSingleton(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1:5000/") });
        Services.AddSingleton<IStorageCaching>(new FakeStorage()
            .With(User("ViewHardware"))
            .With(new[] { new EventDescription { UniqueId = 12, Description = "Door forced open" } }));

        var page = Render<AlarmsPage>();

        // The page loads its data asynchronously, so the test waits for the row to appear before
        // it reads the cells.
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));
        var cells = page.FindAll("tbody tr td").Select(p => p.TextContent).ToArray();
        // Cell 1 is skipped and the rest are compared in order; the status "alarm" is shown as
        // "Alarm".
        Assert.Equal(new[] { "2", "1.2.3", "Front door", "Door forced open", "Alarm", "3" }, new[] { cells[0], cells[2], cells[3], cells[4], cells[5], cells[6] });
        // Exactly one request is made, for the first page with a page size of 50.
        Assert.Equal("/api/v2/hardware/alarms?page=1&pageSize=50", handler.Requests.Single().Request.RequestUri!.PathAndQuery);
    }

    [Fact]
    public void TheAlarmPageNeedsTheRightToViewHardware()
    {
        // The API answers with an empty list; the page must still refuse, because the user holds
        // no rights.
        Services.AddSingleton(new HttpClient(new FakeHandler(_ => (HttpStatusCode.OK, FakeHandler.Success("[]")))) { BaseAddress = new Uri("http://127.0.0.1:5000/") });
        Services.AddSingleton<IStorageCaching>(new FakeStorage().With(User()).With(Array.Empty<EventDescription>()));

        var page = Render<AlarmsPage>();

        // Without ViewHardware the page shows the no-rights message and renders no table at all.
        page.WaitForAssertion(() => Assert.Contains("do not have rights to this feature", page.Markup));
        Assert.Empty(page.FindAll("table"));
    }

    [Fact]
    public async Task ChangingBetweenMultiplierModesRecalculatesTheCardNumber()
    {
        // Two card modes with multipliers 100000 and 1000. Switching between them has to recompute
        // the card number.
        var settings = new client::Flex.Client.DataObjects.Settings.Settings
        {
            CardModes = { new CardMode { UniqueKey = 1, Description = "Wide", Multiplier = 100000 }, new CardMode { UniqueKey = 2, Description = "Narrow", Multiplier = 1000 } }
        };
        Services.AddSingleton(new HttpClient(new FakeHandler(_ => (HttpStatusCode.OK, FakeHandler.Success("[]")))) { BaseAddress = new Uri("http://127.0.0.1:5000/") });
        Services.AddSingleton<IStorageCaching>(new FakeStorage().With(User()).With(settings)
            .With(Array.Empty<CardFormat>()).With(Array.Empty<client::Flex.Client.DataObjects.Hardware.Assa.AssaCardFormat>()));
        // The credential starts in mode 1 with hot stamp 345 and no facility code.
        var credential = new Credential { Mode = 1, HotStamp = 345 };
        var form = Render<CardModeFormat>(p => p.Add(x => x.Data, credential).Add(x => x.InsertMode, true)
            .AddCascadingValue(new client::Flex.Common.License.DRARAVANFusion()).AddCascadingValue(new Microsoft.AspNetCore.Components.Forms.EditContext(credential)));
        var modes = form.FindComponent<DxComboBox<CardMode, int?>>().Instance;
        // Pick acts like a user choosing a mode. Inside the renderer's dispatcher it raises
        // ValueChanged with the key, then calls SelectedItemChanged with the matching mode.
        Task Pick(int key) => form.InvokeAsync(async () =>
        {
            await modes.ValueChanged.InvokeAsync(key);
            modes.SelectedItemChanged(settings.CardModes.Single(p => p.UniqueKey == key));
        });

        await Pick(2);
        // The facility code is set while mode 2 (multiplier 1000) is active, and then mode 1 is
        // picked.
        credential.FacilityCode = 12;
        await Pick(1);

        // 1200345 is 12 × 100000 + 345, the value under mode 1's multiplier rather than one based
        // on 1000.
        Assert.Equal(1200345UL, credential.CardNumber);
    }

    [Fact]
    public void ADirectCommandRunsOnlyOnceTheUserConfirms()
    {
        var handler = new FakeHandler(_ => (HttpStatusCode.OK, FakeHandler.Success("{}")));
        Services.AddSingleton(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1:5000/") });
        // Popup replaces the JS runtime behind SweetAlertService, so each dialog returns the
        // Answer set by the test.
        var popup = new Popup();
        Services.AddSingleton<IAlertMixins>(new AlertMixins(new SweetAlertService(popup, new SweetAlertServiceOptions()), NullLogger<AlertMixins>.Instance));
        var command = new DirectCommand { UniqueKey = Guid.NewGuid(), Name = "Lights on" };
        var card = Render<DirectCommandCard>(p => p.Add(c => c.Data, command).Add(c => c.ButtonsOnly, true)
            .Add(c => c.Settings, new client::Flex.Client.DataObjects.Dashboard.Settings.DirectCommands()));

        // A dialog dismissed with Escape must send no request.
        popup.Answer = "{\"IsConfirmed\":false,\"Dismiss\":\"esc\"}";
        card.Find("button[title=Execute]").Click();
        Assert.Empty(handler.Requests);

        // After the user confirms, exactly one request goes to the command's execute path.
        popup.Answer = "{\"IsConfirmed\":true}";
        card.Find("button[title=Execute]").Click();
        card.WaitForAssertion(() => Assert.Equal($"/api/v2/hardware/directcommand/{command.UniqueKey}/execute",
            handler.Requests.Single().Request.RequestUri!.AbsolutePath));
    }

    [Fact]
    public void ASearchTakesTheAvailableItemsBackToTheirFirstPage()
    {
        // Thirty door items, with addresses 1.1 to 1.30 and descriptions Door 1 to Door 30.
        var items = string.Join(",", Enumerable.Range(1, 30).Select(i =>
            $"{{\"uniqueKey\":\"{Guid.NewGuid()}\",\"type\":\"0:Door\",\"address\":\"1.{i}\",\"description\":\"Door {i}\",\"canAssign\":true}}"));
        // Every POST is rejected with 400. A GET returns the items, an empty floor group list, or
        // else an access level named Staff that has no items.
        var handler = new FakeHandler(r => r.Method == HttpMethod.Post ? (HttpStatusCode.BadRequest, "{\"status\":\"error\",\"message\":\"Rejected\"}") : (HttpStatusCode.OK, FakeHandler.Success(
            r.RequestUri!.AbsolutePath.EndsWith("/items") ? $"[{items}]" : r.RequestUri.AbsolutePath.EndsWith("floorgroups") ? "[]" : "{\"name\":\"Staff\",\"items\":[]}")));
        Services.AddSingleton(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1:5000/") });
        // The user holds every right in UserRights, so the editing controls are shown.
        Services.AddSingleton<IStorageCaching>(new FakeStorage().With(User(Enum.GetNames<UserRights>()))
            .With(new[] { new TimeScheduleSet { UniqueKey = Guid.NewGuid(), Description = "Always" } }));
        Services.AddSingleton<ILicenseProvider>(new License());
        Services.AddSingleton<IAlertMixins>(new AlertMixins(new SweetAlertService(new Popup(), new SweetAlertServiceOptions()), NullLogger<AlertMixins>.Instance));
        var page = Render<client::Flex.Client.Pages.AccessLevels.Details>(p => p.Add(d => d.Id, Guid.NewGuid().ToString()));
        // Clicking the pencil's parent enters edit mode, which brings up the pagers over the
        // available items.
        page.WaitForElement(".fa-pencil-alt").ParentElement!.Click();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindComponents<DxPager>()));

        // The test moves to the second page first, so the search has a page to reset from.
        page.InvokeAsync(() => page.FindComponents<DxPager>()[0].Instance.ActivePageIndexChanged.InvokeAsync(1));
        page.InvokeAsync(() => page.FindComponents<client::Flex.Client.Components.Shared.FilterCard>().Last().Instance.OnSearch.InvokeAsync("Door 1"));

        // Door 1 and Door 10 to Door 19 match, which gives the 11 rows expected.
        page.WaitForAssertion(() => Assert.Equal(11, page.FindAll("table.search-result tbody tr").Count));

        // A rejected item assignment keeps the page in edit mode, with the saved name and the item still to be added.
        page.InvokeAsync(() => page.FindComponents<DxTextBox>()[0].Instance.TextChanged.InvokeAsync("Visitors"));
        // Adds the first search result to the pending items before saving.
        page.Find("table.search-result .fa-plus").Closest("button")!.Click();
        page.Find(".fa-save").ParentElement!.Click();
        page.WaitForAssertion(() => Assert.Contains(handler.Requests, p => p.Request.Method == HttpMethod.Post));
        // The spinner going away marks the end of the rejected save, so the checks below see the
        // state after the failure.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".spinner-border")));
        Assert.Empty(page.FindAll(".fa-pencil-alt"));
        // The item added before the save stays marked with bg-blue-4.
        Assert.Single(page.FindAll("table.search-result tr.bg-blue-4"));
        Assert.Equal("Visitors", page.FindComponents<DxTextBox>()[0].Instance.Text);
    }

    private sealed class License : ILicenseProvider
    {
        /// <summary>
        /// Returns a new default instance of whatever license type the page asks for.
        /// </summary>
        public Task<T?> Retrieve<T>() where T : client::Flex.Common.License.License, new() => Task.FromResult<T?>(new T());
    }

    [Fact]
    public void RemovedStepsLeaveTheStepperGroup()
    {
        // Three steppers keyed 0 to 2 are rendered; the fragment is then rendered again with only
        // key 2.
        var keys = new[] { 0, 1, 2 };
        Microsoft.AspNetCore.Components.RenderFragment steps = b =>
        {
            foreach (var key in keys)
            {
                b.OpenComponent<client::BlazorStrap.BSStepper>(0);
                b.SetKey(key);
                b.CloseComponent();
            }
        };
        var group = Render<client::BlazorStrap.BSStepperGroup>(p => p.Add(g => g.ChildContent, steps).Add(g => g.IsAnimated, false));

        keys = new[] { 2 };
        group.Render();

        // After the second render the group's list holds only the remaining stepper, which is also
        // the selected one.
        Assert.Equal(new[] { group.Instance.Selected }, group.Instance.Steppers);
    }

    /// <summary>The popup's script: each dialog is answered with the JSON result set here.</summary>
    private sealed class Popup : IJSRuntime
    {
        public string Answer { get; set; }

        /// <summary>
        /// Calls whose identifier ends in .result get Answer; any other call deserializes "1" into
        /// the type asked for.
        /// </summary>
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) =>
            new(System.Text.Json.JsonSerializer.Deserialize<TValue>(identifier.EndsWith(".result") ? Answer : "1")!);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args) =>
            InvokeAsync<TValue>(identifier, args);
    }
}
