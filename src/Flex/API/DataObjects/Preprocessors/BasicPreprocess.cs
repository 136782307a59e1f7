/*
 * Base for preprocessors: holds the database context, settings service and operator rights store
 * given by subclasses, and offers blocking and async ways to fetch the Settings.
 */
using Flex.API.DataObjects.Settings;
using Flex.API.Services;
using Flex.Authorization;
using Flex.Common.Mvc;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.Preprocessors;

public abstract class BasicPreprocess : BasePreprocess
{
    protected readonly DraravanFusionModel _context;
    protected readonly ISettingsService _settings;
    protected readonly IOperatorRightsStore _operatorRights;

    protected BasicPreprocess(DraravanFusionModel context,
        ISettingsService settings,
        IOperatorRightsStore operatorRights)
    {
        _context = context;
        _settings = settings;
        _operatorRights = operatorRights;
    }

    /// <summary>
    /// Blocks until SettingsAsync finishes; GetResult rethrows the task's own exception, not an
    /// AggregateException.
    /// </summary>
    protected Settings.Settings LoadSettings() => _settings.SettingsAsync().GetAwaiter().GetResult();
    protected Task<Settings.Settings> LoadSettingsAsync() => _settings.SettingsAsync();
}
