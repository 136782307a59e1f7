namespace Flex.Hardware.Mercury.DataObjects;

/// <summary>
/// Communication channel settings that controllers refer to through ChannelKey.
/// </summary>
public class Channel
{
    #region Attributes

    public string Address { get; set; }

    /// <summary>
    /// This must be set to the proper rate.  Only required for serial communications.
    /// </summary>
    public int BaudRate { get; set; }

    /// <summary>
    /// The channel type is a plain int, so the valid values are checked elsewhere.
    /// </summary>
    public int ChannelType { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// The amount of seconds before the system times out waiting for a response.
    /// </summary>
    public int TimeOut { get; set; }

    /// <summary>
    /// This should be changed only to fix muti-tasked channels not connecting. Do not set above 5.
    /// </summary>
    public int IpRetry { get; set; }

    /// <summary>
    /// The modem name is only meaningful when the channel uses a modem.
    /// </summary>
    public string ModemName { get; set; }

    /// <summary>
    /// This should be changed only when working with a driver which supports this option.
    /// </summary>
    public int TlsEncryption { get; set; }

    /// <summary>
    /// Controllers store this key in ChannelKey to point at their channel.
    /// </summary>
    public Guid UniqueKey { get; set; }

    #endregion
}
