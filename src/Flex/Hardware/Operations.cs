namespace Flex.Hardware
{
    /// <summary>
    /// What a row of ExternalSystemDownloads asks of the outside system (its Operation); 2 takes the
    /// credential's access away, as the Schindler part writes it for a deleted card.
    /// </summary>
    public enum Operations
    {
        Unassign = 2
    }
}
