/*
 * Gives each credential rule failure a fixed string name. Each value comes from nameof, so it
 * always equals its own constant's identifier, and CardNumber holds "CardNumber".
 */
namespace Flex.API.DataObjects.Preprocessors
{
    /// <summary>
    /// The names that the credential rules report their failures under.
    /// </summary>
    internal static class eErrorKeys
    {
        /// <summary>
        /// Renaming any constant here also changes the key that failures are reported under,
        /// because nameof ties the value to the identifier.
        /// </summary>
        public const string CardNumber = nameof(CardNumber);
        public const string DisabledReason = nameof(DisabledReason);
        public const string DoorKey = nameof(DoorKey);
        public const string DoorKeys = nameof(DoorKeys);
        public const string FacilityCode = nameof(FacilityCode);
        public const string HotStamp = nameof(HotStamp);
        public const string NoAdditionalProfileAdds = nameof(NoAdditionalProfileAdds);
        public const string NoMultipleProfileAdds = nameof(NoMultipleProfileAdds);
        public const string PinCode = nameof(PinCode);
        public const string TriggerCode1 = nameof(TriggerCode1);
        public const string TriggerCode2 = nameof(TriggerCode2);
        public const string TriggerCode3 = nameof(TriggerCode3);
        public const string TriggerCode4 = nameof(TriggerCode4);
        public const string TriggerCode5 = nameof(TriggerCode5);
        public const string TriggerCode6 = nameof(TriggerCode6);
        public const string TriggerCode7 = nameof(TriggerCode7);
        public const string UniqueKey = nameof(UniqueKey);
        /// <summary>
        /// These two stay lower-case because nameof copies the identifier exactly as written,
        /// giving "keys" and "phoneNumber".
        /// </summary>
        public const string keys = nameof(keys);
        public const string phoneNumber = nameof(phoneNumber);
    }
}
