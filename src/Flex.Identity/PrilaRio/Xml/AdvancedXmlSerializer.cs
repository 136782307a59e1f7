/*
 * Maps an object's public properties to and from XML by reflection, steered by custom attributes
 * on the type and its properties. The public Serialize overloads build or take an XML node and
 * call DoSerialize, which writes one child element per property and recurses into nested objects
 * and, through SerializeEnumerable, into collection items. The Deserialize overloads load an
 * XmlDocument and call DoDeserialize, which looks up each property's element with
 * SelectSingleNode, converts its text and recurses through DeserializeList for IList objects. Both
 * directions share the helpers that resolve names, skip lists, value maps, formats and property
 * order, so a change to a name rule affects reading and writing alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace PrilaRio.Xml
{
    public class AdvancedXmlSerializer
    {
        /// <summary>
        /// Writes every attribute in the array that carries a value onto the node; other attribute
        /// kinds are ignored. It is called once for the type-level attributes, with a null
        /// property, and once for each written property node.
        /// </summary>
        protected static void AddNodeAttributes(XmlNode aXmlNode, IEnumerable<object> anAttributeArray, object anObject, PropertyInfo aPropertyInfo)
        {
            foreach (var xmlAttribute in anAttributeArray.OfType<IXmlAttributeWithValue>())
            {
                // A dynamic attribute gets its target object and property before its Value is read
                // two lines below.
                var dynamicAttribute = xmlAttribute as XmlDynamicAttribute;
                if (dynamicAttribute != null)
                {
                    dynamicAttribute.TargetObject = anObject;
                    dynamicAttribute.TargetProperty = aPropertyInfo;
                }
                var attributeName = xmlAttribute.Name;
                var attributeValue = xmlAttribute.Value;
                DomHelper.AddAttribute(aXmlNode, attributeName, attributeValue);
            }
        }

        /// <summary>
        /// Reads the stream's Length, so the stream must support it; an empty stream leaves the
        /// object unchanged instead of failing in XmlDocument.Load.
        /// </summary>
        public void Deserialize(object anObject, Stream aStream)
        {
            if (aStream.Length == 0)
            {
                return;
            }

            var xmlDocument = new XmlDocument();
            xmlDocument.Load(aStream);
            Deserialize(anObject, xmlDocument);
        }

        public void Deserialize(object anObject, string aFileName)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(aFileName);
            Deserialize(anObject, xmlDocument);
        }

        public void Deserialize(object anObject, XmlNode aXmlNode)
        {
            DoDeserialize(anObject, aXmlNode);
        }

        /// <summary>
        /// Fills an existing list from the child nodes of the grouping node, matching each child to
        /// a declared item type by element name. Children that match no declared item are skipped
        /// without error.
        /// </summary>
        protected void DeserializeList(object aList, XmlNode aXmlNode, XmlListOptionsAttribute options, XmlListObjectAttribute[] listObjects)
        {
            XmlNode groupingXmlNode = null;
            // GroupUnderRoot reads the items straight from the object's own node, GroupUnderNode
            // from a named child of it; any other option, or a missing grouping child, leaves the
            // node null and the list untouched.
            switch (options.GroupingOption)
            {
                case XmlListGroupingOptions.GroupUnderRoot:
                    groupingXmlNode = aXmlNode;
                    break;
                case XmlListGroupingOptions.GroupUnderNode:
                    groupingXmlNode = aXmlNode.SelectSingleNode(options.GroupingNodeName);
                    break;
            }
            if (groupingXmlNode == null)
            {
                return;
            }
            if (listObjects == null)
            {
                throw new Exception("Containers must have a XmlListObjectAttribute");
            }
            var listType = aList.GetType();
            // With PreserveClassName an element named after the item's short type name, such as
            // Claim, picks that type; with UseCustomName the element name must equal the declared
            // custom name.
            foreach (XmlNode itemNode in groupingXmlNode.ChildNodes)
            {
                XmlListObjectAttribute itemDescription = null;
                switch (options.ItemNamingOption)
                {
                    case XmlItemNamingOptions.PreserveClassName:
                        itemDescription = listObjects.FirstOrDefault(p => p.ItemType.Name == itemNode.Name);
                        break;
                    case XmlItemNamingOptions.UseCustomName:
                        itemDescription = listObjects.FirstOrDefault(p => p.CustomItemName == itemNode.Name);
                        break;
                    default:
                        // no other option to add item naming
                        break;
                }

                if (itemDescription != null)
                {
                    // String items take the element's text as is; they are not recursed into.
                    if (itemDescription.ItemType == typeof(string))
                    {
                        // Add is found and called by reflection, so any list type with an Add
                        // method taking the item works, whatever its element type.
                        listType.InvokeMember("Add", BindingFlags.Instance | BindingFlags.Static  | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, aList,
                                          new [] { itemNode.InnerText });
                    }
                    else
                    {
                        // Needs a public parameterless constructor on the item type; the new item
                        // is filled from its element before it is added.
                        var listItem = Activator.CreateInstance(itemDescription.ItemType);
                        DoDeserialize(listItem, itemNode);
                        listType.InvokeMember("Add", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, aList,
                                          new[] { listItem });
                    }
                }
            }
        }

        public void DeserializeXml(object anObject, string aXml)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(aXml);
            Deserialize(anObject, xmlDocument);
        }

        /// <summary>
        /// Fills the properties of an existing object from the node, recursing for nested classes,
        /// then fills the list contents when the object is an IList. Properties whose element is
        /// absent keep their current values.
        /// </summary>
        protected void DoDeserialize(object anObject, XmlNode aXmlNode)
        {
            // A whole document is read from its root element, so the top-level element name itself
            // is never checked.
            XmlNode rootXmlNode = aXmlNode is XmlDocument ? ((XmlDocument)aXmlNode).DocumentElement : aXmlNode;

            var type = anObject.GetType();
            var attributesArray = type.GetCustomAttributes(typeof(BaseXmlAttribute), true);
            // StringDictionary keys are case-insensitive, which is why lookups below lowercase the
            // property name.
            var propertiesToIgnore = new StringDictionary();
            ListPropertiesToIgnore(attributesArray, propertiesToIgnore);

            // set the dynamic attributes
            var dynamicAttributeProvider = anObject as IXmlAttributeValueProvider;
            // Dynamic attributes are copied from the root element's XML attributes only when the
            // object implements the provider interface; an attribute missing from the XML is not
            // passed on.
            if (dynamicAttributeProvider != null)
            {
                var dynamicAttributes = attributesArray.OfType<XmlDynamicAttribute>();
                foreach (var dynamicAttribute in dynamicAttributes)
                {
                    if (rootXmlNode == null || rootXmlNode.Attributes == null)
                    {
                        continue;                        
                    }

                    var nodeAttribute = rootXmlNode.Attributes[dynamicAttribute.Name];
                    if (nodeAttribute != null)
                    {
                        dynamicAttributeProvider.SetXmlAttributeValue(dynamicAttribute.Name, nodeAttribute.Value);    
                    }
                }
            }

            var properties = type.GetProperties();
            foreach (var propertyInfo in properties)
            {
                if (!propertiesToIgnore.ContainsKey(propertyInfo.Name.ToLowerInvariant()))
                {
                    var propAttributes = propertyInfo.GetCustomAttributes(typeof(BaseXmlAttribute), true);

                    // Passing true lets a skip marked read-only still be read here, while
                    // serialization omits it.
                    if (!IncludesIgnoreAttribute(propAttributes, true))
                    {
                        // The name can come from XmlRename and is used as an XPath relative to the
                        // object's node.
                        var serializationPath = GetSerializationName(propertyInfo.DeclaringType, propertyInfo, propAttributes);
                        if (rootXmlNode != null)
                        {
                            var node = rootXmlNode.SelectSingleNode(serializationPath);
                            if (node != null)
                            {
                                string value = node.InnerText;

                                // A value map translates the raw text first, so every conversion
                                // below sees the mapped value.
                                var valueMap = GetValueMap(propAttributes);
                                if (valueMap != null)
                                {
                                    value = valueMap.MapFromXml(value);
                                }

                                object instance = null;
                                var propertyType = propertyInfo.PropertyType;
                                if (propertyType == typeof(string))
                                {
                                    instance = value;
                                }
                                else
                                {
                                    // Parse failures for uint, int and enums are rethrown with the
                                    // property name appended, e.g. "Input string was not in a
                                    // correct format. (Property: Port)".
                                    if (propertyType == typeof(uint))
                                    {
                                        try
                                        {
                                            instance = UInt32.Parse(value);
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new Exception(ex.Message + " (Property: " + propertyInfo.Name + ")", ex);
                                        }
                                    }
                                    else if (propertyType == typeof(Int32))
                                    {
                                        
                                            try
                                        {
                                            instance = Int32.Parse(value);
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new Exception(ex.Message + " (Property: " + propertyInfo.Name + ")", ex);
                                        }
                                    }
                                    else if (propertyType == typeof(bool))
                                    {
                                        // A single character is read as a flag: "0" gives false
                                        // and any other character, such as "1" or "Y", gives true.
                                        // Longer text goes to bool.Parse, which accepts "true" or
                                        // "False" in any case and throws otherwise.
                                        if (value.Length == 1)
                                        {
                                            instance = value != "0";
                                        }
                                        else
                                        {
                                            instance = bool.Parse(value);
                                        }
                                    }
                                    else if (propertyType.IsEnum)
                                    {
                                        // Enum names match ignoring case; empty text leaves
                                        // instance null, so the property keeps its value.
                                        if (value.Length > 0)
                                        {
                                            try
                                            {
                                                instance = Enum.Parse(propertyType, value, true);
                                            }
                                            catch (Exception ex)
                                            {
                                                throw new Exception(ex.Message + " (Property: " + propertyInfo.Name + ")", ex);
                                            }
                                        }
                                    }
                                    else if (propertyType.IsClass)
                                    {
                                        // special custom class value types
                                        if (String.IsNullOrEmpty(value))
                                        {
                                            // Empty element text skips this property entirely.
                                            // InnerText includes the text of all descendants, so a
                                            // nested object whose elements hold no text at all is
                                            // not read.
                                            continue;
                                        }
                                        // An existing instance is filled in place; a new one is
                                        // only created when the property can be assigned, else
                                        // reading fails.
                                        instance = propertyInfo.GetValue(anObject, null);
                                        if (instance == null)
                                        {
                                            if (propertyInfo.CanWrite)
                                            {
                                                instance = Activator.CreateInstance(propertyType.UnderlyingSystemType);
                                            }
                                            else
                                            {
                                                throw new Exception("Cannot write property: " + propertyInfo.Name);
                                            }
                                        }
                                        // Class-value providers take the element text through
                                        // SetValue; other classes are read recursively from their
                                        // own element.
                                        if (!(propAttributes.Select<XmlClassValue>() != null && instance is IXmlClassValueProvider))
                                        {
                                            DoDeserialize(instance, node);
                                        }
                                        else
                                        {
                                            ((IXmlClassValueProvider)instance).SetValue(value);
                                        }
                                    }
                                    else
                                    {
                                        // Any other value type, such as DateTime, needs an
                                        // XmlFormat attribute to convert the text back; without
                                        // one the read fails with the type, node name and text.
                                        var xmlFormatAttribute = propAttributes.Select<XmlFormat>() as XmlFormat;
                                        if (xmlFormatAttribute != null)
                                        {
                                            instance = xmlFormatAttribute.ConvertBack(anObject, value, propertyInfo);
                                        }
                                        else
                                        {
                                            throw new Exception(String.Format("Unexpected property of type {0} in node {1}. Value '{2}'", propertyInfo.PropertyType.Name, node.Name, node.InnerText));
                                        }
                                    }
                                }
                                // Read-only class properties are still populated, since their
                                // existing instance was changed in place above.
                                if (instance != null && propertyInfo.CanWrite)
                                {
                                    propertyInfo.SetValue(anObject, instance, null);
                                }
                            }
                        }
                    }
                }
            }

            // Only IList objects get their items read; serialization writes items for any
            // IEnumerable.
            if (!(anObject is IList))
            {
                return;
            }

            XmlListOptionsAttribute options;
            GetlistOptionsAttribute(attributesArray, out options);

            XmlListObjectAttribute[] listObjects;
            GetlistObjectsAttributes(attributesArray, out listObjects);

            DeserializeList(anObject, rootXmlNode, options, listObjects);
        }

        /// <summary>
        /// Appends an element for the object under the parent and returns it, or returns null
        /// without adding anything when a type-level dynamic skip applies. An empty root name falls
        /// back to the type name or its XmlRename; aIndex of 0 or more adds a Num attribute.
        /// </summary>
        protected XmlNode DoSerialize(object anObject, XmlNode aParentNode, string userDefinedRootName, int aIndex = -1)
        {
            var nonSerializedProperties = new StringDictionary();
            var type = anObject.GetType();
            var attributesArray = type.GetCustomAttributes(typeof(BaseXmlAttribute), true);
            var serializationPath = userDefinedRootName != string.Empty ? userDefinedRootName : GetSerializationName(anObject.GetType(), null, attributesArray);
            if (IncludesDynamicIgnoreAttribute(attributesArray, null, anObject))
            {
                return null;
            }

            var rootXmlNode = DomHelper.AddChildNode(aParentNode, serializationPath, string.Empty);

            // Strings and enums are written as text only, so string, though enumerable, never
            // reaches the item loop below.
            if (type == typeof(string) || type.IsEnum)
            {
                rootXmlNode.InnerText = anObject.ToString();
                return rootXmlNode;
            }
            AddNodeAttributes(rootXmlNode, attributesArray, anObject, null);

            if (aIndex > -1)
            {
                DomHelper.AddAttribute(rootXmlNode, "Num", aIndex.ToString());
            }

            ListPropertiesToIgnore(attributesArray, nonSerializedProperties);

            // Static nodes are fixed child elements written before any property.
            var staticnodes = attributesArray.OfType<XmlStaticNode>();
            foreach (var staticnode in staticnodes)
            {
                DomHelper.AddChildNode(rootXmlNode, staticnode.Name, staticnode.Value);
            }

            foreach (var propertyInfo in GetSequencedProperties(anObject))
            {
                XmlNode node = null;
                if (!nonSerializedProperties.ContainsKey(propertyInfo.Name.ToLowerInvariant()))
                {
                    var indexParameters = propertyInfo.GetIndexParameters();
                    // Indexers are skipped since they cannot be read without arguments.
                    if (indexParameters.Length == 0)
                    {
                        var propAttributes = propertyInfo.GetCustomAttributes(typeof(BaseXmlAttribute), true);

                        // Any XmlSkip omits the property here, read-only or not, and a dynamic
                        // skip can omit it for this object only.
                        if (!IncludesIgnoreAttribute(propAttributes, false) && !IncludesDynamicIgnoreAttribute(propAttributes, propertyInfo, anObject))
                        {
                            var value = propertyInfo.GetValue(anObject, null);

                            var defaultAttribute = propAttributes.Select<XmlDefault>() as XmlDefault;

                            // Nullable value types also take this branch, so a null Nullable value
                            // is written as an empty element.
                            if (propertyInfo.PropertyType.IsValueType || propertyInfo.PropertyType == typeof(string))
                            {
                                serializationPath = GetSerializationName(propertyInfo.DeclaringType, propertyInfo, propAttributes);
                                if (value != null)
                                {
                                    // A value map takes precedence over XmlFormat; without either
                                    // the value's ToString is used. A default check, when present,
                                    // is applied last to the formatted value.
                                    var valueMap = GetValueMap(propAttributes);
                                    if (valueMap == null)
                                    {
                                        var format = propAttributes.Select<XmlFormat>() as XmlFormat;
                                        if (format == null)
                                        {
                                            node = DomHelper.AddChildNode(rootXmlNode, serializationPath, defaultAttribute == null ? value.ToString() : defaultAttribute.Check(value).ToString());
                                        }
                                        else
                                        {
                                            if (defaultAttribute == null)
                                            {
                                                node = DomHelper.AddChildNode(rootXmlNode, serializationPath, format.Convert(value));
                                            }
                                            else
                                            {
                                                var actualValue = format.Convert(value);
                                                node = DomHelper.AddChildNode(rootXmlNode, serializationPath, defaultAttribute.Check(actualValue).ToString());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        node = DomHelper.AddChildNode(rootXmlNode, serializationPath, valueMap.MapToXml(value.ToString()));
                                    }
                                }
                                else
                                {
                                    node = DomHelper.AddChildNode(rootXmlNode, serializationPath, string.Empty);
                                }
                            }
                            else
                            {
                                // A null reference property still gets an empty element, so the
                                // element's presence does not show whether a value was set.
                                if (value == null)
                                {
                                    serializationPath = GetSerializationName(propertyInfo.DeclaringType, propertyInfo, propAttributes);
                                    node = DomHelper.AddChildNode(rootXmlNode, serializationPath, string.Empty);
                                }
                                else
                                {
                                    // Class-value providers are written as one text element
                                    // instead of recursing into their properties.
                                    var aCustomValueAttribute = value as IXmlClassValueProvider;
                                    if (aCustomValueAttribute != null)
                                    {
                                        serializationPath = GetSerializationName(propertyInfo.DeclaringType, propertyInfo, propAttributes);
                                        node = DomHelper.AddChildNode(rootXmlNode, serializationPath, aCustomValueAttribute.GetValue());
                                    }
                                    else
                                    {
                                        // Nested objects are written under the property's name,
                                        // not their type name, and without an index.
                                        node = DoSerialize(value, rootXmlNode, GetSerializationName(propertyInfo.DeclaringType, propertyInfo, propAttributes), -1);
                                    }
                                }
                            }
                            // The recursive call can return null when the nested object is
                            // dynamically skipped, so no attributes are added then.
                            if (node != null)
                            {
                                AddNodeAttributes(node, propAttributes, anObject, propertyInfo);
                            }
                        }
                    }
                }
            }

            var enumerableObject = anObject as IEnumerable;
            if (enumerableObject == null)
            {
                return rootXmlNode;
            }

            XmlListOptionsAttribute options;
            GetlistOptionsAttribute(attributesArray, out options);
            XmlListObjectAttribute[] listObjects;
            GetlistObjectsAttributes(attributesArray, out listObjects);

            SerializeEnumerable(enumerableObject, rootXmlNode, options, listObjects);
            return rootXmlNode;
        }

        /// <summary>
        /// Returns the properties in write order. Without XmlSequenceable it is the reflection
        /// order; Numberical places sequenced properties by their Order value and may append the
        /// rest by name; any other sequence sorts all properties by name. Descending reverses the
        /// final list.
        /// </summary>
        private static PropertyInfo[] GetSequencedProperties(object source)
        {
            var type = source.GetType();
            var attributes = type.GetCustomAttributes(typeof(XmlSequenceable), true);

            var sequenceOption = attributes.FirstOrDefault(q => q is XmlSequenceable) as XmlSequenceable;
            
            if (sequenceOption == null)
            {
                return type.GetProperties();
            }

            PropertyInfo[] result;
            if (sequenceOption.Sequence == Sequence.Numberical)
            {
                var properties = new System.Collections.Generic.List<PropertyInfo>();
                foreach (var property in type.GetProperties())
                {
                    XmlSequence xsa = property.GetCustomAttributes(typeof(XmlSequence), true).FirstOrDefault(q => q is XmlSequence) as XmlSequence;
                    if (xsa != null)
                    {
                        properties.Add(property);
                    }
                }
                // The array is sized by the count of sequenced properties, so Order values must be
                // distinct and run from 0 to count-1; with orders 0, 1 and 2 on three properties,
                // each lands in its own slot.
                result = new PropertyInfo[properties.Count()];
                foreach (var property in properties)
                {
                    XmlSequence xsa = property.GetCustomAttributes(typeof(XmlSequence), true).FirstOrDefault(q => q is XmlSequence) as XmlSequence;
                    if (xsa != null)
                    {
                        result[xsa.Order] = property;
                    }
                }

                // Unsequenced properties follow the sequenced ones in name order, e.g. Order 0
                // Name, Order 1 Id, then Age and Email.
                if (sequenceOption.IncludeUnsequencedProperties)
                {
                    properties = new System.Collections.Generic.List<PropertyInfo>(type.GetProperties());

                    // append the unsequenced properties;
                    var newResult = new System.Collections.Generic.List<PropertyInfo>(result);

                    var sortedProperties = properties.OrderBy(q => q.Name);
                    foreach (var item in sortedProperties.Where(item => !newResult.Contains(item)))
                    {
                        newResult.Add(item);
                    }

                    result = newResult.ToArray();
                }
            }
            else
            {
                var properties = new System.Collections.Generic.List<PropertyInfo>(type.GetProperties());
                result = properties.OrderBy(q => q.Name).ToArray();
            }

            // Reversing covers the appended unsequenced properties too, which then come first.
            if (sequenceOption.Order == Order.Descending)
            {
                return result.Reverse().ToArray();
            }

            return result;
        }

        /// <summary>
        /// True only when a dynamic skip is present and its Value callback answers true for this
        /// object and property.
        /// </summary>
        private static bool IncludesDynamicIgnoreAttribute(object[] propAttributes, PropertyInfo prop, object anObject)
        {
            var ignore = propAttributes.Select<XmlDynamicSkip>() as XmlDynamicSkip;
            return ignore != null && ignore.Value(anObject, prop);
        }

        /// <summary>
        /// Uses the first list options attribute, or a new default one when the type has none.
        /// </summary>
        protected static void GetlistOptionsAttribute(IEnumerable<object> anAttribuesArray, out XmlListOptionsAttribute options)
        {
            foreach (XmlListOptionsAttribute optionsAttribute in anAttribuesArray.OfType<XmlListOptionsAttribute>())
            {
                options = optionsAttribute;
                return;
            }
            options = new XmlListOptionsAttribute();
        }

        /// <summary>
        /// Never yields null; a type without list object attributes gives an empty array.
        /// </summary>
        protected static void GetlistObjectsAttributes(IEnumerable<object> anAttribuesArray, out XmlListObjectAttribute[] listObjects)
        {
            listObjects = anAttribuesArray.OfType<XmlListObjectAttribute>().ToArray();
        }

        /// <summary>
        /// Generic names are cut at the backtick, so List`1 becomes List; the first XmlRename
        /// replaces the name altogether.
        /// </summary>
        protected static string GetSerializationName(Type aType, PropertyInfo aPropInfo, IEnumerable<object> anXmlAttributesArray)
        {
            var propertyName = aPropInfo == null ? aType.Name : aPropInfo.Name;
            var cutPosition = propertyName.IndexOf('`');
            if (cutPosition >= 0)
            {
                propertyName = propertyName.Substring(0, cutPosition);
            }
           
            foreach (XmlRename renameAttribute in anXmlAttributesArray.OfType <XmlRename>())
            {
                return renameAttribute.Name;
            }
            

            return propertyName;
        }

        protected static XmlValueMapAttribute GetValueMap(IEnumerable<object> anAttribuesArray)
        {
            return anAttribuesArray.OfType<XmlValueMapAttribute>().FirstOrDefault();
        }

        /// <summary>
        /// Only the first XmlSkip is examined; with anIncludeReadOnly set, a read-only skip counts
        /// as not ignored.
        /// </summary>
        protected static bool IncludesIgnoreAttribute(IEnumerable<object> anAttribuesArray, bool anIncludeReadOnly = false)
        {
            foreach (XmlSkip skipAttribute in anAttribuesArray.OfType<XmlSkip>())
            {
                if (anIncludeReadOnly)
                {
                    return !skipAttribute.IsReadOnly;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each type-level skip names one property; two skips with the same name make
        /// StringDictionary.Add throw.
        /// </summary>
        protected static void ListPropertiesToIgnore(IEnumerable<object> anAttribuesArray, StringDictionary aDictionary)
        {
            foreach (XmlSkip skipAttribute in anAttribuesArray.OfType<XmlSkip>())
            {
                aDictionary.Add(skipAttribute.Name, null);
            }
        }

        /// <summary>
        /// Builds the document in memory first, so nothing is written to the stream if
        /// serialization fails.
        /// </summary>
        public void Serialize(object anObject, Stream aStream)
        {
            var xmlDocument = new XmlDocument();
            Serialize(anObject, xmlDocument);
            xmlDocument.Save(aStream);
        }

        public void Serialize(object anObject, string aFileName)
        {
            var xmlDocument = new XmlDocument();
            Serialize(anObject, xmlDocument);
            xmlDocument.Save(aFileName);
        }

        public void Serialize(object anObject, XmlNode aXmlNode)
        {
            DoSerialize(anObject, aXmlNode, string.Empty);
        }

        /// <summary>
        /// Writes each non-null item under the grouping node chosen by the options, naming it by
        /// class, by the declared custom name or, failing both, by its type name or XmlRename.
        /// </summary>
        protected void SerializeEnumerable(IEnumerable anEnumerable, XmlNode aXmlNode, XmlListOptionsAttribute options, XmlListObjectAttribute[] listObjects)
        {
            if (listObjects == null)
            {
                throw new Exception("Containers must have a XmlListObjectAttribute");
            }
            XmlNode customGroupingNode = null;
            switch (options.GroupingOption)
            {
                case XmlListGroupingOptions.GroupUnderRoot:
                    customGroupingNode = aXmlNode;
                    break;
                case XmlListGroupingOptions.GroupUnderNode:
                    customGroupingNode = DomHelper.AddChildNode(aXmlNode, options.GroupingNodeName, string.Empty);
                    break;
                default:
                    // no other option currenlty
                    break;
            }
            var enyEnumerator = anEnumerable.GetEnumerator();
            enyEnumerator.Reset();
            int index = 0;
            while (enyEnumerator.MoveNext())
            {
                string itemNameToUse = string.Empty;
                if (enyEnumerator.Current != null)
                {
                    var currentType = enyEnumerator.Current.GetType();
                    var itemDescription = listObjects.FirstOrDefault<XmlListObjectAttribute>(p => p.ItemType == currentType);
                    switch (options.ItemNamingOption)
                    {
                        case XmlItemNamingOptions.PreserveClassName:
                            itemNameToUse = currentType.Name;
                            break;
                        // An item type with no matching declaration keeps an empty name, which
                        // DoSerialize replaces with the type's own name.
                        case XmlItemNamingOptions.UseCustomName:
                            if (itemDescription != null)
                            {
                                itemNameToUse = itemDescription.CustomItemName;
                            }
                            break;
                        default:
                            // no other option to add item naming
                            break;
                    }
                }
                if (enyEnumerator.Current == null)
                {
                    // nothing to write for an empty item
                }
                else if (options.AddItemIndexNumber)
                {
                    DoSerialize(enyEnumerator.Current, customGroupingNode, itemNameToUse, index);
                }
                else
                {
                    DoSerialize(enyEnumerator.Current, customGroupingNode, itemNameToUse);
                }

                // The index advances for null items too, so items a, null, b get Num values 0 and
                // 2.
                index++;
            }
        }
    }
}
