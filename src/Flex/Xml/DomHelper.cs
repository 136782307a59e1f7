/*
 * Small helpers that add elements and attributes to an XmlDocument, used by the serializer to
 * build its output. Each new node comes from the parent's owner document, or from the parent
 * itself when that is the document.
 */
using System.Xml;

namespace Flex.Xml
{
    public static class DomHelper
    {
        #region Static Methods to assist with XML DOM

        public static XmlNode AddRootNode(XmlDocument anXmlDocument, string aNodeName)
        {

            XmlNode node = anXmlDocument.CreateElement(aNodeName);
            anXmlDocument.AppendChild(node);

            return node;
        }

        public static XmlNode AddChildNode(XmlNode aParentNode, string aNodeName, string aNodeValue)
        {
            XmlDocument ownerDoc;
            var xmlDocument = aParentNode as XmlDocument;

            // A document has no OwnerDocument, so it acts as its own factory, which lets the root
            // element be added directly to the document.
            ownerDoc = xmlDocument != null ? xmlDocument : aParentNode.OwnerDocument;

            XmlElement node = ownerDoc.CreateElement(aNodeName);
            // Null or empty text leaves the element without a text node, for example <Name/>.
            if (!string.IsNullOrEmpty(aNodeValue))
            {
                node.InnerText = aNodeValue;
            }
	 

            aParentNode.AppendChild(node);

            return node;
        }

        public static System.Xml.XmlAttribute AddAttribute(XmlNode aNode, string anAttributeName, string anAttributeValue)
        {
		
            // A document node has no owner document, so no attribute is created and null is
            // returned.
            if (aNode.OwnerDocument == null) return null;
            
            System.Xml.XmlAttribute newAttribute = aNode.OwnerDocument.CreateAttribute(anAttributeName);
            newAttribute.Value = anAttributeValue;
            aNode.Attributes?.Append(newAttribute);

            return newAttribute;
        }



        public static XmlDocument CreateXmlDocument(string aRootNodeName)
        {
            var doc = new XmlDocument();

            if (string.IsNullOrEmpty(aRootNodeName))
            {
                return doc;
            }

            // Create a new root element
            XmlElement root = doc.CreateElement(aRootNodeName);
            doc.AppendChild(root);

            return doc;
        }

        #endregion
    }
}
