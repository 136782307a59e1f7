/*
 * Holds the state for an access-level list: it loads access-level groups and time schedules from
 * cached storage once, then filters, searches and pages them in memory. Initialize does nothing
 * while IsInitialized is set. Reset clears both cache entries and reloads them, whereas
 * ForceRefresh clears only the groups and leaves the reload to the next Initialize call. Filtered
 * and FilteredCount are recomputed on every read, so changing a filter property takes effect at
 * once.
 */
using Flex.Client.Components.ProgressIndicator;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.Services.Abstractions;
using Flex.Shared.DataObjects;
using Microsoft.Extensions.Logging;

namespace Flex.Client.ViewModels;

public class AccessLevelsViewModel : ViewModelBase
{
    private readonly ILogger _logger;
    private readonly IStorageCaching _storage;

    public AccessLevelsViewModel(ILogger<SearchViewModel> logger,
        IStorageCaching storage)
    {
        _logger = logger;
        _storage = storage;
    }

    public bool IsInitialized { get; private set; }
    public string? SortOrder { get; set; } = "Ascending";
    public bool? Assignable { get; set; }
    public SecurityLevel? SelectedSecurityLevel { get; set; }

    /// <summary>
    /// A null value means "no filter"; Filtered and FilteredCount skip a check whose value is null.
    /// </summary>
    public KeyValuePair<string, bool?>[] AssignableFilters =
        {
            new("View all", null), new("Assignable", true), new("Nonassignable", false)
        };

    public KeyValuePair<string, SecurityLevel?>[] SecurityLevelFilters =
        {
            new("View All", null),
            new("Normal", SecurityLevel.Normal),
            new("Low", SecurityLevel.Low),
            new("Medium", SecurityLevel.Medium),
            new("High", SecurityLevel.High)
        };

    public int PageSize { get; set; } = 25;

    private int _activePageIndex = 1;

    /// <summary>
    /// Exposes a zero-based index over a one-based field: setting 2 stores 3 and reading returns 2.
    /// </summary>
    public int ActivePageIndex
    {
        get => _activePageIndex - 1;
        set => _activePageIndex = value + 1;
    }

    public readonly int[] PageSizes = {10, 25, 50, 100};
    public string? Criteria { get; set; }
    public bool CardView { get; set; } = true;

    private IEnumerable<AccessLevelGroup> _results = Array.Empty<AccessLevelGroup>();

    public IEnumerable<AccessLevelGroup> Results
    {
        get => _results;
        set => SetValue(ref _results, value);
    }

    private Dictionary<Guid, string> _timeSchedules = new();

    public Dictionary<Guid, string> TimeSchedules => _timeSchedules;

    /// <summary>
    /// The filters are applied in order, then paging. The criteria match Name or Description,
    /// ignoring case. With PageSize 25 and ActivePageIndex 2, 50 matches are skipped and the next
    /// 25 are returned.
    /// </summary>
    public IEnumerable<AccessLevelGroup> Filtered => _results.Where(p => Assignable is null || p.CanAssign == Assignable)
        .Where(p => SelectedSecurityLevel is null || p.SecurityLevel == SelectedSecurityLevel)
        .Where(p => string.IsNullOrEmpty(Criteria) || p.Name.Contains(Criteria, StringComparison.OrdinalIgnoreCase) ||
                    p.Description.Contains(Criteria, StringComparison.OrdinalIgnoreCase))
        .Skip(PageSize * ActivePageIndex).Take(PageSize);

    /// <summary>
    /// Repeats the Filtered conditions without paging, to give the total the pager needs; both must
    /// be kept in step.
    /// </summary>
    public int FilteredCount => _results.Where(p => Assignable is null || p.CanAssign == Assignable)
        .Where(p => SelectedSecurityLevel is null || p.SecurityLevel == SelectedSecurityLevel)
        .Where(p => string.IsNullOrEmpty(Criteria) || p.Name.Contains(Criteria, StringComparison.OrdinalIgnoreCase) ||
                    p.Description.Contains(Criteria, StringComparison.OrdinalIgnoreCase)).Count();

    /// <summary>
    /// Only stores the text; the results change on the next read of Filtered.
    /// </summary>
    public Task Search(string? criteria)
    {
        Criteria = criteria;

        return Task.CompletedTask;
    }

    public async Task Initialize(ITaskStatus? task = null)
    {
        if (IsInitialized) return;

        // Each loaded collection adds one step to the optional progress task, two in all.
        Results = await _storage.Retrieve(Array.Empty<AccessLevelGroup>());
        if (task != null) task.ProgressValue += 1;
        var timeSchedules = await _storage.Retrieve(Array.Empty<TimeSchedule>());
        // ToDictionary throws if two schedules share a UniqueKey.
        _timeSchedules = timeSchedules.ToDictionary(p => p.UniqueKey, p => p.Description);
        if (task != null) task.ProgressValue += 1;

        IsInitialized = true;
    }

    /// <summary>
    /// Reports two steps for clearing and then two more through Initialize, four in all.
    /// </summary>
    public async Task Reset(ITaskStatus? task = null)
    {
        await _storage.Remove<AccessLevelGroup[]>();
        if (task != null) task.ProgressValue += 1;
        await _storage.Remove<TimeSchedule[]>();
        if (task != null) task.ProgressValue += 1;
        IsInitialized = false;

        await Initialize(task);
    }

    /// <summary>
    /// Time schedules stay cached, and nothing is reloaded here; the next Initialize call fetches
    /// the groups again.
    /// </summary>
    public async Task ForceRefresh()
    {
        await _storage.Remove<AccessLevelGroup[]>();
        IsInitialized = false;
    }
}
