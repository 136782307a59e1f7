using Flex.Localization;

namespace Flex.Hardware.Mercury;

/// <summary>
/// The keys that Mercury's stores and controllers localize their messages by, under the names they
/// give them: each stands for the shared key (Resources/SharedResource.json) of the same text.
/// </summary>
public static class LocalizeHardware
{
    public const Localize FaillureOnSqlException = Localize.DataRepository_SqlException_op_record;
    public const Localize FaillureOnDbException = Localize.DataRepository_DbException_op_record;
    public const Localize FaillureOnUnexpectedException = Localize.DataRepository_Exception_op_record;
    public const Localize MatchingRecordNotFound = Localize.RecordNotFoundFormatter;
    public const Localize EntityCountOperation = Localize.Count;
    public const Localize RecordLookupOperation = Localize.Lookup;
    public const Localize MPG = Localize.MonitorPointGroupDetail;
}

/// <inheritdoc cref="LocalizeHardware"/>
public static class LocalizeRecord
{
    public const Localize SubController = Localize.Sub_Controller;
}

/// <inheritdoc cref="LocalizeHardware"/>
public static class LocalizationGlobalResource
{
    public const Localize UnableToExecuteWithParamsSQLGeneralException = Localize.DataRepository_SqlException_op_record;
    public const Localize UnableToExecuteWithParamsGeneralExceptionDbException = Localize.DataRepository_DbException_op_record;
    public const Localize UnableToExecuteWithParamsGeneralException = Localize.DataRepository_Exception_op_record;
    public const Localize RecordNotFoundWithParams = Localize.RecordNotFoundFormatter;
    public const Localize ReaderCount = Localize.Count;
    public const Localize ReaderLookupAsync = Localize.Lookup;
    public const Localize Reader = Localize.Reader;
}

/// <inheritdoc cref="LocalizeHardware"/>
public static class StoreOperations
{
    public const Localize Read = Localize.Read;
}
