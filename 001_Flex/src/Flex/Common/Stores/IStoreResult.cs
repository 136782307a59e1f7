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
    InternalError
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
