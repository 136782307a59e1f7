namespace Flex.Privileges.Enumerators
{
    /// <summary>
    /// How a right is edited and read: a single granted/denied bit, or a value of None (1),
    /// Read Only (2) and Read-Write (3). The rights editor names them CheckBox and ComboBox, the
    /// authorization code YesNo and ReadWrite, the API Boolean and Bitset.
    /// </summary>
    public enum ControlType
    {
        CheckBox = 0,
        ComboBox = 1,

        YesNo = CheckBox,
        ReadWrite = ComboBox,

        Boolean = CheckBox,
        Bitset = ComboBox
    }
}
