/*
 * Editable profile whose members are all nullable, so null can stand apart from false or zero. It
 * holds six service flags, a default floor key, a floor side, a walk time, a car preference and a
 * subgroup. Each setter returns early when the value is unchanged, otherwise stores it and raises
 * a change notification naming the property. The properties are virtual, so a subclass can
 * override them, but an override that skips the base setter also skips the notification.
 */
using Flex.Client.DataObjects.Hardware.Enumerations;
using System;


namespace Flex.Client.DataObjects.Hardware.ThyssenKrupp;

public class CredentialProfile : ChangeTracking.EditableObject<CredentialProfile>
{
    private bool? _service1;
    private bool? _service2;
    private bool? _service3;
    private bool? _capture;
    private bool? _codeBlue;
    private bool? _express;
    private Guid? _defaultFloorKey;
    private FloorSide? _floorSide;
    private int? _walkTime;
    private int? _carPreference;
    private int? _subGroup;

    /// <summary>
    /// Passes true for the base type's isReadOnly parameter.
    /// </summary>
    public CredentialProfile()
        : base(isReadOnly: true)
    {
    }


    public virtual bool? Service1    
    {
        get => _service1;
        set
        {
            // Lifted == on bool? treats null and null as equal but null and false as different. So
            // going from null to false notifies, while setting null again does not.
            if (value == _service1) return;
            _service1 = value;
            NotifyOfPropertyChange(() => Service1);
        }
    }
    public virtual bool? Service2
    {
        get => _service2;
        set
        {
            if (value == _service2) return;
            _service2 = value;
            NotifyOfPropertyChange(() => Service2);
        }
    }
    public virtual bool? Service3
    {
        get => _service3;
        set
        {
            if (value == _service3) return;
            _service3 = value;
            NotifyOfPropertyChange(() => Service3);
        }
    }
    public virtual bool? Capture
    {
        get => _capture;
        set
        {
            if (value == _capture) return;
            _capture = value;
            NotifyOfPropertyChange(() => Capture);
        }
    }
    public virtual bool? CodeBlue
    {
        get => _codeBlue;
        set
        {
            if (value == _codeBlue) return;
            _codeBlue = value;
            NotifyOfPropertyChange(() => CodeBlue);
        }
    }
    public virtual bool? Express
    {
        get => _express;
        set
        {
            if (value == _express) return;
            _express = value;
            NotifyOfPropertyChange(() => Express);
        }
    }

    public virtual Guid? DefaultFloorKey
    {
        get => _defaultFloorKey;
        set
        {
            // Static object.Equals compares the boxed nullables: null against null returns early,
            // and null against a Guid does not.
            if (Guid.Equals(value, _defaultFloorKey)) return;
            _defaultFloorKey = value;
            NotifyOfPropertyChange(() => DefaultFloorKey);
        }
    }
    public virtual FloorSide? FloorSide {
        get => _floorSide;
        set
        {   
           // Lifted comparison on a nullable enum: null means the side is unset and counts as
           // distinct from every FloorSide value.
           if (value == _floorSide) return;
           _floorSide = value;
           NotifyOfPropertyChange(() => FloorSide);
        }
    }

    public virtual int? WalkTime {
        get => _walkTime;
        set
        {
            // Null and 0 differ here, so clearing a walk time of 0 to null raises a notification.
            if (value == _walkTime) return;
            _walkTime = value;
            NotifyOfPropertyChange(() => WalkTime);
        }
    }
    public virtual int? CarPreference {
        get => _carPreference;
        set
        {
            if (value == _carPreference) return;
            _carPreference = value;
            NotifyOfPropertyChange(() => CarPreference);
        }
    }
    public virtual int? SubGroup {
        get => _subGroup;
        set
        {
            if (value == _subGroup) return;
            _subGroup = value;
            NotifyOfPropertyChange(() => SubGroup);
        }
    }
}
