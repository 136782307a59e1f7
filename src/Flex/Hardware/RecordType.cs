namespace Flex.Hardware
{
    /// <summary>
    /// What the card format and direct command stores' messages name as their record type.
    /// </summary>
    public enum RecordType
    {
        Card,
        CardFormat,
        DirectCommand
    }
}
