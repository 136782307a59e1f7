/*
 * Badge printer and card reader settings for the companion, tracked for edits through
 * EditableObject<BadgingSection>. Every setter passes its backing field by ref to the base's Set,
 * so all change handling lives in the base. The field initializers are the defaults a new section
 * starts with. For the prox layout, the facility field (offset 1, 8 bits) ends exactly where the
 * card-number field (offset 9) begins, and the card number's 16 bits end at 25, within the 26
 * BitsOnCard. Nothing here keeps these values consistent, so changing one does not move the
 * others.
 */
using Flex.ChangeTracking;
using Newtonsoft.Json;

namespace Flex.Client.DataObjects.Companion;

public class BadgingSection : EditableObject<BadgingSection>
{
	#region "BadgingSection"
    /// <summary>
    /// Each reader type has its own port: prox defaults to 4, iClass to 3 and smart card to 2.
    /// </summary>
    private int _proxComPort = 4;
    private int _iClassComPort = 3;
    private int _smartCardComPort = 2;
    /// <summary>
    /// All three reader timeouts share the default 10000.
    /// </summary>
    private int _iClassTimeOut = 10000;
    private int _smartCardTimeOut = 10000;
    private int _proxTimeOut = 10000;
	private TCardFormats _proxCardFormat = TCardFormats.cfH10301;
    /// <summary>
    /// Reader type, printer type and printer station start at their enums' default zero value.
    /// </summary>
    private TReaderType _proxReaderType;
	private int _bitsOnCard = 26;
	private int _facilityCodeOffset = 1;
	private int _facilityCalcBits = 8;
	private int _cardNumberBitOffset = 9;
	private int _cardNumberBits = 16;
	/// <summary>
	/// Printer starts as an empty string, while the masks below start null.
	/// </summary>
	private string _printer = "";
	private TPrinterType _printerType;
	private TPrinterStation _printerStation;
	private string _cardMask;
	private string _parity1Mask;
    private string _parity2Mask;
    private string? _parity3Mask;

	/// <summary>
	/// Same getter and Set pattern for every property below, so a new setting only needs a field
	/// and a matching property.
	/// </summary>
	public int ProxComPort
    {
        get => this._proxComPort;

        set => this.Set(ref this._proxComPort, value);
    }

    public int iClassComPort
    {
        get => this._iClassComPort;

        set => this.Set(ref this._iClassComPort, value);
    }

    public int SmartCardComPort
    {
        get => this._smartCardComPort;

        set => this.Set(ref this._smartCardComPort, value);
    }

    public int iClassTimeOut
    {
        get => this._iClassTimeOut;

        set => this.Set(ref this._iClassTimeOut, value);
    }

    public int SmartCardTimeOut
    {
        get => this._smartCardTimeOut;

        set => this.Set(ref this._smartCardTimeOut, value);
    }

    public int ProxTimeOut
    {
        get => this._proxTimeOut;

        set => this.Set(ref this._proxTimeOut, value);
    }

	public TCardFormats ProxCardFormat
	{
		get => this._proxCardFormat;

		set => this.Set(ref this._proxCardFormat, value);
	}

	public TReaderType ProxReaderType
	{
		get => this._proxReaderType;

		set => this.Set(ref this._proxReaderType, value);
	}

	/// <summary>
	/// BitsOnCard is the total length that the offset and bit-count settings below are measured
	/// against.
	/// </summary>
	public int BitsOnCard
	{
		get => this._bitsOnCard;

		set => this.Set(ref this._bitsOnCard, value);
	}

	public int FacilityCodeOffset
	{
		get => this._facilityCodeOffset;

		set => this.Set(ref this._facilityCodeOffset, value);
	}

	public int FacilityCalcBits
	{
		get => this._facilityCalcBits;

		set => this.Set(ref this._facilityCalcBits, value);
	}

	public int CardNumberBitOffset
	{
		get => this._cardNumberBitOffset;

		set => this.Set(ref this._cardNumberBitOffset, value);
	}

	public int CardNumberBits
	{
		get => this._cardNumberBits;

		set => this.Set(ref this._cardNumberBits, value);
	}

	public string Printer
	{
		get => this._printer;

		set => this.Set(ref this._printer, value);
	}

	public TPrinterType PrinterType
	{
		get => this._printerType;

		set => this.Set(ref this._printerType, value);
	}

	public TPrinterStation PrinterStation
	{
		get => this._printerStation;

		set => this.Set(ref this._printerStation, value);
	}

	public string? CardMask
	{
		get => this._cardMask;

		set => this.Set(ref this._cardMask, value);
	}

	public string? Parity1Mask
	{
		get => this._parity1Mask;

		set => this.Set(ref this._parity1Mask, value);
	}

	public string? Parity2Mask
	{
		get => this._parity2Mask;

		set => this.Set(ref this._parity2Mask, value);
	}

	public string? Parity3Mask
	{
		get => this._parity3Mask;

		set => this.Set(ref this._parity3Mask, value);
	}
	#endregion

}
