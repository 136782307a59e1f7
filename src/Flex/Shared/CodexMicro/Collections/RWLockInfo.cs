namespace Flex.Shared.CodexMicro.Collections;

/// <summary>
/// A reader/writer lock that ReaderLock enters for reading.
/// </summary>
public class RWLockInfo
{
    public ReaderWriterLockSlim Lock { get; } = new(LockRecursionPolicy.SupportsRecursion);
}

public sealed class ReaderLock : IDisposable
{
    private readonly RWLockInfo _info;

    public ReaderLock(RWLockInfo info)
    {
        _info = info;
        _info.Lock.EnterReadLock();
    }

    public void Dispose() => _info.Lock.ExitReadLock();
}
