/*
 * Holds a company's identity, postal address and member count as change-notifying properties on
 * the EditableObject<Company> base. Every setter follows one pattern: it returns early when the
 * new value equals the stored one, and otherwise stores it and passes a lambda naming the property
 * to NotifyOfPropertyChange. Assigning an identical value therefore raises no notification.
 */
using Blazored.FluentValidation;
using Flex.ChangeTracking;
using FluentValidation;

namespace Flex.Client.DataObjects.CardholderDetails;

public class Company : EditableObject<Company>
{
	public Company()
	{
	}

	private int _uniqueId;
	public int UniqueId
	{
		get => _uniqueId;
		set
		{
			if (_uniqueId == value) return;
			_uniqueId = value; NotifyOfPropertyChange(() => UniqueId);
		}
	}
	private string _name;
	public string Name
	{
		get => _name;
		set
		{
			// String == compares contents, so replacing null with an empty string still counts as
			// a change and notifies.
			if (_name == value) return;
			_name = value; NotifyOfPropertyChange(() => Name);
		}
	}
	private string _address1;
	public string Address1
	{
		get => _address1;
		set
		{
			if (_address1 == value) return;
			_address1 = value; NotifyOfPropertyChange(() => Address1);
		}
	}
	private string _address2;
	public string Address2
	{
		get => _address2;
		set
		{
			if (_address2 == value) return;
			_address2 = value; NotifyOfPropertyChange(() => Address2);
		}
	}
	private string _city;
	public string City
	{
		get => _city;
		set
		{
			if (_city == value) return;
			_city = value; NotifyOfPropertyChange(() => City);
		}
	}
	private string _state;
	public string State
	{
		get => _state;
		set
		{
			if (_state == value) return;
			_state = value; NotifyOfPropertyChange(() => State);
		}
	}
	private string _country;
	public string Country
	{
		get => _country;
		set
		{
			if (_country == value) return;
			_country = value; NotifyOfPropertyChange(() => Country);
		}
	}
	private string _zipcode;
	public string Zipcode
	{
		get => _zipcode;
		set
		{
			if (_zipcode == value) return;
			_zipcode = value; NotifyOfPropertyChange(() => Zipcode);
		}
	}
	private int _memberCount;
	public int MemberCount
	{
		get => _memberCount;
		set
		{
			if (_memberCount == value) return;
			_memberCount = value; NotifyOfPropertyChange(() => MemberCount);
		}
	}
}
