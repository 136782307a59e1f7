namespace Flex.API.DataObjects.Enumerations
{
    /// <summary>
    /// An escort is a personnel. This enumeration indicates the escorting capability status of a particular personnel.
    /// </summary>
    public enum Escort
    {
        /// <summary>
        /// This personnel may not act to escort other personnel.
        /// </summary>
        NotAnEscort = 0,

        /// <summary>
        /// This personnel may act to escort other personnel.
        /// </summary>
        IsAnEscort = 1,

        /// <summary>
        /// This personnel must have an escort before they can open a door which requires an escort.
        /// </summary>
        RequiresAnEscort = 2,

        /// <summary>
        /// The escort setting of a new access level group that gives none (the hardware core).
        /// </summary>
        NotRequired = NotAnEscort
    }
}
