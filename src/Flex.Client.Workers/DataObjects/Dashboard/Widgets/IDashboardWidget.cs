namespace Flex.Client.Workers.DataObjects.Dashboard.Widgets
{
    /// <summary>
    /// A dashboard widget as the worker reads it; its hash changes whenever its content does.
    /// </summary>
    public interface IDashboardWidget
    {
        string Name { get; set; }

        string GetHash();
    }
}
