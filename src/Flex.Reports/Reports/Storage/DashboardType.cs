namespace Flex.Reports.Storage
{
    /// <summary>
    /// Where a report or dashboard comes from, as the client's report list reads it (File, Operator,
    /// Shared). Built-in ones are the files of the options (Owned for reports); saved ones belong to
    /// an operator (Private for reports) unless they are shared.
    /// </summary>
    public enum DashboardType
    {
        File = 0,
        Operator = 1,
        Shared = 2,
        Owned = File,
        Private = Operator
    }
}
