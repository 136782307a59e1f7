/*
 * Connects a tree view to an injected hardware view model. The Filter and Flatten parameters read
 * from and write to the view model, not the component. Initialization awaits the view model's
 * Initialize before subscribing to its property changes. After that, every change re-renders the
 * component, and IsBusy also drives the loading state. A node selection is stored on the view
 * model and then reported through SelectionChanged, and Dispose removes the subscription.
 */
using Flex.Client.DataObjects.Hardware;
using Flex.Client.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Radzen;
using Radzen.Blazor;
using System.ComponentModel;
using System.Net.Http;

#pragma warning disable CS0067, CS1591

namespace Flex.Client.Components.Hardware;
public class TreeNodeRenderInfo
{
    public string Target { get; set; }
    public HardwareTreeItem TreeItem { get; set; }
}

[Authorize]
public partial class Tree : Framework.LoadableComponent
{
    [Inject]
    HardwareViewModel _dataContext { get; set; }

    [Inject]
    HttpClient _httpClient { get; set; }

    [Parameter]
    public EventCallback<HardwareTreeItem> SelectionChanged { get; set; }

    [Parameter]
    public RenderFragment<TreeNodeRenderInfo> AppendTemplate { get; set; }

    [Parameter]
    public string[] Filter
    {
        // No backing field: the value read here is whatever the view model holds, including
        // changes made elsewhere.
        get { return _dataContext.Filter; }
        set { _dataContext.Filter = value; }
    }

    [Parameter]
    public bool Flatten
    {
        get { return _dataContext.Flatten; }
        set { _dataContext.Flatten = value; }
    }

    protected override async Task OnInitializedAsync()
    {
        await _dataContext.Initialize();
        // Subscribing only after Initialize completes means changes raised during initialization
        // do not reach the handler.
        _dataContext.PropertyChanged += OnPropertyChangedHandler;
    }

    async private void OnPropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == "IsBusy")
        {
            if (_dataContext.IsBusy)
            {
                LoadState.LoadingStarted();
            }
            else
            {
                LoadState.LoadingFinished();
            }
        }

        // InvokeAsync runs the re-render on the component's dispatcher, since the event may be
        // raised from another context.
        await InvokeAsync(StateHasChanged);
    }

    private void OnTreeSelectionChange(TreeEventArgs args)
    {
        // Null or any value that is not a HardwareTreeItem is ignored, so neither the view model
        // nor the callback changes.
        if (args.Value is not HardwareTreeItem hardwareTreeItem)
        {
            return;
        }

        _dataContext.SelectedTreeItem = hardwareTreeItem;

        // The view model is updated first, so a handler that reads it sees the new selection.
        SelectionChanged.InvokeAsync(hardwareTreeItem);
    }

    public override void Dispose()
    {
        // Removes the handler so later view model changes no longer trigger StateHasChanged on
        // this component.
        _dataContext.PropertyChanged -= OnPropertyChangedHandler;
        base.Dispose();
    }
}
