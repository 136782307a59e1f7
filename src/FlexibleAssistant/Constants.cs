namespace FlexibleAssistant;

using System;

public static class Constants
{
    /// <summary>
    /// The application id that the 0.0.0.0:443 certificate binding is registered under in HTTP.sys.
    /// </summary>
    public static Guid AppId { get; } = new Guid("54900add-e5e8-40b8-9cb5-0110b7cd7f06");
}
