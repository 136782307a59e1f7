/*
 * Editable profile with one optional call-type key. It raises a change notification only when the
 * key actually changes.
 */
using System;

namespace Flex.Client.DataObjects.Hardware.Kone;

public class CredentialProfile : ChangeTracking.EditableObject<CredentialProfile>
{
    private Guid? _callType;

    public CredentialProfile() : base(isReadOnly: true)
    {
    }


    public Guid? CallType {
        get => _callType;
        set
        {
            // Static object.Equals compares the boxed values. Two nulls count as equal; null
            // against any Guid does not.
            if (Guid.Equals(value, _callType)) return;
            _callType = value;
            NotifyOfPropertyChange(() => CallType);
        }
    }
}
