/*
 * Editable profile holding a default floor, a floor side and six boolean options. Every setter
 * follows one pattern: return if the value is unchanged, store it, then raise a change
 * notification that names the property through a lambda. Because the check comes first, assigning
 * a current value never raises an event. A new instance starts at floor 0, the default FloorSide
 * and all flags false.
 */
using Flex.Client.DataObjects.Hardware.Enumerations;

namespace Flex.Client.DataObjects.Hardware.Otis;

public class CredentialProfile : ChangeTracking.EditableObject<CredentialProfile>
{
    private int _defaultFloor;
    private FloorSide _floorSide;
    private bool _vip;
    private bool _vertigo;
    private bool _splitGroupOperation;
    private bool _vertigo2;
    private bool _cartService;
    private bool _cimOverride;

    /// <summary>
    /// Passes true for the base type's isReadOnly parameter.
    /// </summary>
    public CredentialProfile() : base(isReadOnly: true)
    {
    }

    public int DefaultFloor
    {
        get => _defaultFloor;
        set
        {

            // Skipping equal values stops a repeated assignment, such as 5 to a floor already at
            // 5, from raising an event.
            if (_defaultFloor == value) return;

            _defaultFloor = value;

            // Raised after the field is written, so handlers already see the new value.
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

    public bool Vip {
        get => _vip;
        set
        {

            // Booleans compare by value, so setting false on a new profile raises nothing.
            if (_vip == value) return;

            _vip = value;

            NotifyOfPropertyChange(() => Vip);

        }
    }

    public bool Vertigo {
        get => _vertigo;
        set
        {

            if (_vertigo == value) return;

            _vertigo = value;

            NotifyOfPropertyChange(() => Vertigo);

        }
    }

    public bool SplitGroupOperation
    {
        get => _splitGroupOperation;
        set
        {

            if (_splitGroupOperation == value) return;

            _splitGroupOperation = value;

            // The lambda gives the property name, so a rename stays in step with the notification.
            NotifyOfPropertyChange(() => SplitGroupOperation);

        }
    }

    public bool Vertigo2
    {
        get => _vertigo2;
        set
        {

            if (_vertigo2 == value) return;

            _vertigo2 = value;

            NotifyOfPropertyChange(() => Vertigo2);

        }
    }

    public bool CartService {
        get => _cartService;
        set
        {

            if (_cartService == value) return;

            _cartService = value;

            NotifyOfPropertyChange(() => CartService);

        }
    }

    public bool CimOverride {
        get => _cimOverride;
        set
        {

            if (_cimOverride == value) return;

            _cimOverride = value;

            // Same pattern as the other setters: an unchanged value returns before the write and
            // the event.
            NotifyOfPropertyChange(() => CimOverride);

        }
    }
}
