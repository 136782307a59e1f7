namespace Flex.Common.DUST
{
    /// <summary>
    /// Outcome of one Dust <c>Statement</c>.
    /// </summary>
    public enum ExecuteResult
    {
        /// <summary>Not run yet.</summary>
        Waiting,
        /// <summary>The condition said no; the query was not run.</summary>
        Skipped,
        /// <summary>The query ran.</summary>
        Succeeded,
        /// <summary>The condition or the query raised an error.</summary>
        Failed
    }
}
