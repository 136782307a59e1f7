using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Mitsubishi.DataObjects.Enumerations;

namespace Flex.Hardware.Mitsubishi.DataObjects
{
    /// <summary>
    /// A profile for a Mitsubishi credential.
    /// </summary>
    public class CredentialProfile
    {
        /// <summary>
        /// The credential's passenger, refer to <see cref="Passenger"/>.
        /// </summary>
        public Passenger Passenger { get; set; }

        /// <summary>
        /// Floor number to bring up to the car.
        /// </summary>
        public int DefaultFloor { get; set; }

        /// <summary>
        /// The side of the car used at the default floor.
        /// </summary>
        public FloorSide FloorSide { get; set; }
    }
}
