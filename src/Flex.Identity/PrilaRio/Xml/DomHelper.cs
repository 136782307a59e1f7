/*
 * Builds XML DOM trees with static helpers that create elements and attributes through the owning
 * XmlDocument and append them under a given node. CreateXmlDocument or AddRootNode yields a root,
 * which AddChildNode and AddAttribute then extend.
 */
using System.Xml;

namespace PrilaRio.Xml
{
    public static class DomHelper
    {
        public static XmlNode AddRootNode(XmlDocument anXmlDocument, string aNodeName)
        {
            var rootNode = anXmlDocument.CreateElement(aNodeName);
            anXmlDocument.AppendChild(rootNode);
            return rootNode;
        }

        /// <summary>
        /// The parent may be the document itself, whose OwnerDocument is null, so that case uses
        /// the document directly. A null or empty value leaves the element without text.
        /// </summary>
        public static XmlNode AddChildNode(XmlNode aParentNode, string aNodeName, string aNodeValue)
        {
            XmlDocument ownerDocument;
            var xmlDocument = aParentNode as XmlDocument;
            if (xmlDocument != null)
            {
                ownerDocument = xmlDocument;
            }
            else
            {
                ownerDocument = aParentNode.OwnerDocument;
            }

            var childNode = ownerDocument.CreateElement(aNodeName);
            if (!string.IsNullOrEmpty(aNodeValue))
            {
                childNode.InnerText = aNodeValue;
            }
            aParentNode.AppendChild(childNode);
            return childNode;
        }

        public static XmlAttribute AddAttribute(XmlNode aNode, string anAttributeName, string anAttributeValue)
        {
            // This is the case when aNode is itself an XmlDocument, so no attribute is made.
            if (aNode.OwnerDocument == null)
            {
                return null;
            }

            var Attribute = aNode.OwnerDocument.CreateAttribute( anAttributeName);
            Attribute.Value = anAttributeValue;
            // If the node has no Attributes collection, the attribute is still returned but stays
            // unattached.
            aNode.Attributes?.Append(Attribute);
            return Attribute;
        }

        public static XmlDocument CreateXmlDocument(string aRootNodeName)
        {
            var xmlDocument = new XmlDocument();

            // A null or empty name yields a document with no root element.
            if (string.IsNullOrEmpty(aRootNodeName))
            {
                return xmlDocument;
            }

            var xmlElementElem = xmlDocument.CreateElement(aRootNodeName);
            xmlDocument.AppendChild(xmlElementElem);
            return xmlDocument;
        }
    }
}
