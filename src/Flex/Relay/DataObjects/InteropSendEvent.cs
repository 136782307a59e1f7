/*
 * Holds the details of one event and turns them into a one-event XML document. GenerateXml checks
 * the required values, builds a DRARAVANEvents root with a single DRARAVANEvent child, and then
 * adds one element per property. Each property goes through an AddSubElement overload that drops
 * its own "no value" marker. Every overload ends in the string overload, which creates the element
 * and its text.
 */
using System;
using System.Xml;


namespace Flex.Relay.DataObjects;

public class InteropSendEvent
{
    #region " Public Override Properties "

    /// <summary>
    /// Defaults to -1, which the int? overload treats as unset, so no CameraID element is written
    /// until a real value is assigned.
    /// </summary>
    public virtual int? CameraId
    {
        get;
        set;
    } = -1;

    /// <summary>
    /// Defaults to 4, so a Source element is written unless this is set to null or -1.
    /// </summary>
    public virtual int? SystemId
    {
        get;
        set;
    } = 4;

    /// <summary>
    /// Like CameraId, the -1 default means no UserID element is written.
    /// </summary>
    public virtual int? UserId
    {
        get;
        set;
    } = -1;

    #endregion


    #region " Public Properties "

    public virtual string Address
    {
        get;
        set;
    }

    public virtual string CardNumber
    {
        get;
        set;
    }

    /// <summary>
    /// Until assigned this holds DateTime.MinValue, which makes GenerateXml throw. It is written
    /// under the EventTime element name.
    /// </summary>
    public virtual DateTime EventDateTime
    {
        get;
        set;
    }

    /// <summary>
    /// EventIndex
    /// </summary>
    /// <remarks>HAS TO HAVE A VALUE</remarks>
    public virtual int? EventIndex
    {
        get;
        set;
    }

    public virtual string FirstName
    {
        get;
        set;
    }

    public virtual string HardwareDescription
    {
        get;
        set;
    }

    public virtual string LastName
    {
        get;
        set;
    }

    public virtual int? PackedAddress
    {
        get;
        set;
    }

    /// <summary>
    /// Written as the EventDescription element.
    /// </summary>
    public virtual string TransactionData
    {
        get;
        set;
    }

    /// <summary>
    /// Written as the HdwUniqueKey element.
    /// </summary>
    public virtual string HardwareKey
    {
        get;
        set;
    }
    public virtual string LargeCard
    {
        get;
        set;
    }

    #endregion

    #region " Methods "

    #region " XML "

    /// <summary>
    /// Builds a single-event DRARAVANEvents/DRARAVANEvent document. EventIndex of -1 and an unset
    /// EventDateTime (DateTime.MinValue) are rejected, but a null EventIndex passes and its element
    /// is simply left out.
    /// </summary>
    internal XmlDocument GenerateXml()
    {
        if (EventIndex == -1)
        {
            throw new ArgumentNullException("EventIndex");
        }
        if (EventDateTime == DateTime.MinValue)
        {
            throw new ArgumentNullException("EventDateTime");
        }
        var xmlFile = new XmlDocument();
        xmlFile.PreserveWhitespace = false;
        // The declaration is the document's first child, so it comes before the root element.
        xmlFile.AppendChild(xmlFile.CreateXmlDeclaration("1.0", "ASCII", null));
        var rootTag = xmlFile.CreateElement("DRARAVANEvents");
        var xmlNode2 = xmlFile.CreateElement("DRARAVANEvent");
        rootTag.AppendChild(xmlNode2);
        xmlFile.AppendChild(rootTag);

        // Child elements appear in the order of these calls. Empty strings and null or -1 numbers
        // leave no element at all.
        AddSubElement(xmlFile, xmlNode2, "CameraID", CameraId);
        AddSubElement(xmlFile, xmlNode2, "CardNumber", CardNumber);
        AddSubElement(xmlFile, xmlNode2, "LargeCard", LargeCard);
        AddSubElement(xmlFile, xmlNode2, "EventTime", EventDateTime);
        AddSubElement(xmlFile, xmlNode2, "EventIndex", EventIndex);
        AddSubElement(xmlFile, xmlNode2, "FirstName", FirstName);
        AddSubElement(xmlFile, xmlNode2, "HardwareDescription", HardwareDescription);
        AddSubElement(xmlFile, xmlNode2, "LastName", LastName);
        AddSubElement(xmlFile, xmlNode2, "Address", Address);
        AddSubElement(xmlFile, xmlNode2, "Source", SystemId);
        AddSubElement(xmlFile, xmlNode2, "EventDescription", TransactionData);
        AddSubElement(xmlFile, xmlNode2, "HdwUniqueKey", HardwareKey);
        AddSubElement(xmlFile, xmlNode2, "PackedAddress", PackedAddress);
        AddSubElement(xmlFile, xmlNode2, "UserID", UserId);

        return xmlFile;
    }
    #endregion
    #region "private"

    /// <summary>
    /// Every other overload ends here. A null or empty value adds nothing and returns null.
    /// Otherwise it returns the new text node, which GenerateXml ignores.
    /// </summary>
    private XmlText AddSubElement(XmlDocument xmlDoc, XmlElement parentNode, string name, string value)
    {
        if (string.IsNullOrEmpty(value)) { return null; }
        var childNode = xmlDoc.CreateElement(name);
        var textNode = xmlDoc.CreateTextNode(value);
        childNode.AppendChild(textNode);
        parentNode.AppendChild(childNode);
        return textNode;
    }

    private XmlText AddSubElement(XmlDocument xmlDoc, XmlElement parentNode, string name, int value)
    {
        // A value of -1 writes nothing. Any other value, such as 7, is written as "7".
        if (value == -1) { return null; }
        else { return AddSubElement(xmlDoc, parentNode, name, value.ToString()); }
    }

    private XmlText AddSubElement(XmlDocument xmlDoc, XmlElement parentNode, string name, int? value)
    {
        // For example, the default SystemId of 4 becomes <Source>4</Source>, while null or -1 adds
        // nothing.
        if (!value.HasValue || value == -1) { return null; }
        else { return AddSubElement(xmlDoc, parentNode, name, value.ToString()); }
    }

    private XmlText AddSubElement(XmlDocument xmlDoc, XmlElement parentNode, string name, decimal value)
    {
        // Uses the parameterless ToString, so the text follows the current culture.
        if (value == decimal.MinusOne) { return null; }
        else { return AddSubElement(xmlDoc, parentNode, name, value.ToString()); }
    }

    private XmlText AddSubElement(XmlDocument xmlDoc, XmlElement parentNode, string name, DateTime value)
    {
        // Uses a fixed month/day/year format with a 24-hour clock and the invariant culture, so
        // the output is the same on any machine. The result is never empty, so the element is
        // always written.
        return AddSubElement(xmlDoc, parentNode, name, value.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
    }
    #endregion
    #endregion

    //End Class
}
