namespace Flex.Client.DataObjects.Hardware;

public class CardFormat
{
    /// <summary>
    /// The mask strings are stored as given. Nothing here checks their length or characters.
    /// </summary>
    public string? CardMask { get; set; }
    public int CredentialType { get; set; }
    public int DefaultFacilityCode { get; set; }

    /// <summary>
    /// User friendly description of the format.
    /// </summary>
    public string? Description { get; set; }

    public int Id { get; set; }
    /// <summary>
    /// Held as a long, so card values above int.MaxValue (2,147,483,647) fit.
    /// </summary>
    public long MaxCardValue { get; set; }
    public int MaxFacilityCode { get; set; }

    /// <summary>
    /// Contains an array of 0s and 1s which represent the parity of each field in the card mask.
    /// </summary>
    public string? ParityMask1 { get; set; }

    public string? ParityMask2 { get; set; }

    /// <summary>
    /// Used for 128 bit cards.
    /// </summary>
    public string? ParityMask3 { get; set; }

    /// <summary>
    /// The byte which was flipped to indicate this card format.
    /// </summary>
    public int ReverseBits { get; set; }

    /// <summary>
    /// The combination of bit reversals can create a decimal value which represents the entire format. If
    /// DRARAVAN sees this value, it will know which card format was used to encode the card data.
    /// </summary>
    public int ReverseBytes { get; set; }
}
