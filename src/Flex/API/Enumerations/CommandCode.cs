/*
 * Gives each controller command its numeric code. Most codes lie between 301 and 334, with access
 * levels at 116 and elevator access levels at 502. Several members are aliases that share another
 * member's value, so turning a number back into a name may return any one of those aliases.
 */
namespace Flex.API.Enumerations
{
    /// <summary>
    /// This enumeration enumerates all the ACP supported commands.
    /// </summary>
    public enum CommandCode
    {
        Reset = 301,
        Time = 302,
        TranIndex = 303,
        AdbCard = 304,
        /// <summary>
        /// Variants of a base command add a multiple of 1000 to it; for example, AdbCard32 is 304 +
        /// 1000 = 1304.
        /// </summary>
        AdbCard32 = 304 + 1000,
        AdbCard32Dbl = 304 + 2000,
        AdbCardI64 = 304 + 3000,
        AdbCardI64DT = 304 + 4000,
        AdbCardI64DTic32 = 304 + 5000,
        AdbCardI64DTic32A128 = 304 + 6000,
        CardDelete = 305,
        CardDeleteDbl = 305 + 2000,
        CardDeleteI64 = 305 + 3000,
        MpMask = 306,
        CpCtl = 307,
        AcrMode = 308,
        ForcedOpenMask = 309,
        HeldOpenMask = 310,
        Unlock = 311,
        Procedure = 312,
        TVCommand = 313,
        TzCommand = 314,
        AcrLedMode = 315,
        OemCode = 316,
        Password = 317,
        ScpID = 318,
        ApbFreePass = 319,
        ApbFreePassDbl = 319 + 2000,
        ApbFreePassI64 = 319 + 3000,
        HexOut = 320,
        MpgSet = 321,
        AreaSet = 322,
        UseLimit = 323,
        UseLimitDbl = 323 + 2000,
        UseLimitI64 = 323 + 3000,
        ScpOffLineTime = 324,
        RLedTemp = 325,
        LcdText = 326,
        SioDc = 327,
        SioHexLoad = 328,
        HostResponse = 329,
        NvArgSet = 330,
        CardSim = 331,
        IpsSet = 332,
        AcrModeOverride = 334,
        AccessLevel = 116,
        ElevatorAccessLevel = 502,

        // The names the hardware part gives its door commands and the removal of a card.
        DoorMode = AcrMode,
        /// <summary>
        /// Both names equal AcrModeOverride (334) and can be used in place of it.
        /// </summary>
        DoorOverrideMode = AcrModeOverride,
        DoorModeOverride = AcrModeOverride,
        /// <summary>
        /// Equals CardDeleteI64, which is 305 + 3000 = 3305.
        /// </summary>
        DraravanKit_KeyCardsMarkedAsDeletedBitRemoved = CardDeleteI64,

        // The names Mercury gives the door masks.
        MasterForced = ForcedOpenMask,
        /// <summary>
        /// Equals HeldOpenMask (310), just as MasterForced equals ForcedOpenMask (309).
        /// </summary>
        MasterHeld = HeldOpenMask,
    }
}
