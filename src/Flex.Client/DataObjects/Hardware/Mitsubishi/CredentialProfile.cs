/*
 * Editable profile holding a passenger value, a default floor and a floor side. Each setter stores
 * a new value and then raises a change notification naming that property. Assigning the value
 * already held does neither, so no event fires.
 */
using Flex.Client.DataObjects.Hardware.Enumerations;

namespace Flex.Client.DataObjects.Hardware.Mitsubishi;

public class CredentialProfile : ChangeTracking.EditableObject<CredentialProfile>
{
    private Passenger _passenger;
    private int _defaultFloor;
    private FloorSide _floorSide;

    public CredentialProfile() : base(true)
    {
    }

    public Passenger Passenger
    {
        get => _passenger;
        set
        {
            // Equal values return early, so rebinding the same value raises no notification.
            if (value == _passenger) return;

            _passenger = value;

            NotifyOfPropertyChange(() => Passenger);
        }
    }

    public int DefaultFloor
    {
        get => _defaultFloor;
        set
        {
            if (_defaultFloor == value) return;

            _defaultFloor = value;

            // Notification comes after the field is written, so handlers read the new value.
            NotifyOfPropertyChange(() => DefaultFloor);
        }
    }

    public FloorSide FloorSide
    {
        get => _floorSide;
        set
        {
            if (_floorSide == value) return;

            _floorSide = value;

            NotifyOfPropertyChange(() => FloorSide);
        }
    }
}
