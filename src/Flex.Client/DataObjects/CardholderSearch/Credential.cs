/*
 * Card credential returned by cardholder search, with DisplayedCardNumber choosing the number to
 * show.
 */
namespace Flex.Client.DataObjects.CardholderSearch;

public class Credential
{
	public virtual DateTime? Activation { get; set; }
	public virtual bool? Active { get; set; }
	public virtual decimal? CardNumber { get; set; }
	public virtual int? CardType { get; set; }
	public virtual DateTime? Expiration { get; set; }
	public virtual int? FacilityCode { get; set; }
	public virtual string? GsaCredential { get; set; }
	public virtual decimal? HotStamp { get; set; }
	public virtual int? Mode { get; set; }
	public virtual Guid? UniqueKey { get; set; }

	public virtual string DisplayedCardNumber {
		get
		{
			if (!string.IsNullOrEmpty(GsaCredential))
			{
				return GsaCredential;
			}
			// A non-empty GsaCredential wins first. Otherwise Mode 0 shows CardNumber, and any
			// other Mode, null included, shows HotStamp. A null number interpolates as "".
			var number = Mode == 0 ? CardNumber : HotStamp;
			return $"{number}";
		}
	}
}
