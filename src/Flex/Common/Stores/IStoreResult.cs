namespace Flex.Common.Stores;

/// <summary>
/// The outcome of a store operation.
/// </summary>
public enum StoreOperationResult
{
    Success,
    NotModified,
    Failed,
    NotFound,
    OperationError,
    InternalError,

    // The names the API's stores use, each standing for the outcome it is.
    Ok = Success,
    OK = Success,
    Unchanged = NotModified,
    Fail = Failed,
    Failure = Failed,
    FailedUnknown = Failed,
    Invalid = Failed,
    InvalidOperation = Failed,
    ModelError = Failed,
    RecordValidationError = Failed,
    RecordCreationFailure = Failed,
    IntegrityViolation = Failed,
    RecordNotFound = NotFound,
    ObjectNotFound = NotFound,
    AccessDeniedOrObjectNotExists = NotFound,
    DatabaseError = OperationError,
    Transient = OperationError,
    Error = InternalError,
    Exception = InternalError,
    Exceptional = InternalError,
    FailedException = InternalError,
    NullReference = InternalError,
    UnhandledException = InternalError,

    // The names the hardware part's stores use.
    NoRecordsFound = NotFound,
    DoesNotExist = NotFound,
    Unauthorized = Failed,
    Database = OperationError,
    DataAccessError = OperationError,
    DbError = OperationError,
    DbException = OperationError,
    DbFailure = OperationError,
    PersistenceError = OperationError,
    SqlException = OperationError,
    GeneralError = InternalError,
    UnknownError = InternalError,

    // The names the door vendors' (Engage, Isonas, AXIS, ASSA) stores use.
    Updated = Success,
    NoChanges = NotModified,
    Conflict = Failed,
    OperationFailed = Failed,
    NoRecord = NotFound,
    RecordNotFoundError = NotFound,
    DatabaseProcessingError = OperationError,
    SqlFailure = OperationError,
    StoreError = InternalError,
    // The names Mercury's stores use.
    NoError = Success,
    Succeeded = Success,
    NoChange = NotModified,
    Not_Found = NotFound,
    AccessError = OperationError,
    DataAccessLayerError = OperationError,
    DataException = OperationError,
    Misc_Storage_Exception = OperationError,
    RepositoryException = OperationError,
    SQLError = OperationError,
    StoreDependencyFailure = OperationError,
    GeneralException = InternalError,
    StoreCorruptedFailure = InternalError,
    SystemError = InternalError,
    UnexpectedError = InternalError,
    UnhandledError = InternalError,
    Unknown_Exception = InternalError,

    // The names the UI's cardholder store answers with.
    Successful = Success,
    ReferenceNotFound = NotFound,
    SqlError = OperationError,
    // The names the elevator vendors' (KONE, Otis, Mitsubishi, Schindler, ThyssenKrupp) stores use.
    Missing = NotFound,
    NoChangesMade = NotModified,
    NothingModified = NotModified,
    LogicalError = Failed,
    ValidationFailed = Failed,
    DatabaseAccessError = OperationError,
    ApplicationError = InternalError
}

public interface IStoreResult
{
    StoreOperationResult Result { get; set; }

    string Message { get; set; }

    Exception Exception { get; }
}

public interface IStoreResult<TReturn> : IStoreResult
{
    TReturn ReturnValue { get; set; }
}
