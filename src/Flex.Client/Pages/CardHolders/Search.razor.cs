/*
 * Blazor page for the cardholders route that loads the stored user info, initializes the injected
 * search view model, and runs a first search when the URL query holds a non-empty searchcriteria
 * value. That loading runs inside one LoadState task whose progress counter grows by one step for
 * the optional search. Later searches and the add-cardholder modal are handled by small methods
 * that hand off to the view model or the modal reference.
 */
using Microsoft.AspNetCore.Components;
using Flex.Client.Components.Cardholders;
using Flex.Client.DataObjects.Privileges;

namespace Flex.Client.Pages.CardHolders;

[ Microsoft.AspNetCore.Authorization.Authorize, Route("/cardholders"), Microsoft.AspNetCore.Components.Layout(typeof(Components.Layout.MainLayout)) ]
public partial class Search : Components.Framework.LoadableComponent
{
    private AddCardholder? _addPersonnelModal;
    private UserInfo? _userInfo;
    private DeactivateCardholderModal? _deactivateModal;

    [Parameter]
    public string? SearchCriteria { get; set; }

    protected override async Task OnInitializedAsync()
    {
        LoadState.LoadingStarted();

        await LoadState.StartTaskAsync(async task =>
        {
            task.ProgressMax = 1;
            task.ProgressValue = 0;

            _userInfo = await Storage.Retrieve<UserInfo>();
            task.ProgressValue++;

            await DataContext.Initialize(task);

			Microsoft.Extensions.Primitives.StringValues criteria;

			var uri = NavigationManager.ToAbsoluteUri(NavigationManager.Uri);

			var queryHelpers = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(uri.Query);

			// The search runs only when the key is present and its value is non-empty; otherwise
			// only initialization happens.
			if (queryHelpers.TryGetValue("searchcriteria", out criteria)
				&& !string.IsNullOrEmpty(criteria))
			{
				task.ProgressMax++;
				DataContext.Criteria = criteria;
				await DataContext.Search(criteria!);
				task.ProgressValue++;
			}

		});

        LoadState.LoadingFinished();
    }

    private Task OnSearch(string? search)
    {
        return DataContext.Search(search);
    }

    private Task OnAddPersonnel()
    {
        // Before the modal reference is bound, this returns a completed task, so nothing is shown.
        return _addPersonnelModal?.Show() ?? Task.CompletedTask;
    }

    [Microsoft.AspNetCore.Components.Inject]
    private Services.Abstractions.IStorageCaching Storage { get; set; } = null!;

    [Microsoft.AspNetCore.Components.Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Microsoft.AspNetCore.Components.Inject]
	private ViewModels.SearchViewModel DataContext { get; set; } = null!;
}
