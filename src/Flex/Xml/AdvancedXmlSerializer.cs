/*
 * Maps objects to and from XML by reflection, steered by custom attributes derived from
 * BaseXmlAttribute on classes and properties. The Serialize overloads create a document and call
 * DoSerialize. DoSerialize adds one element per object and one child element per public property,
 * recurses into nested objects, and hands enumerable objects to SerializeEnumerable, which calls
 * DoSerialize again for each item. The Deserialize overloads load a document and call
 * DoDeserialize, which finds each property's child element by name, converts its text by property
 * type, recurses into class-typed properties and passes IList objects to DeserializeList. The
 * static helpers read the skip, rename, value-map, list and ordering attributes for both
 * directions, and the serializer keeps no state between calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;

namespace Flex.Xml
{
    /// <summary>
    /// Declares no fields, so one instance can serve any number of calls; the protected helpers let
    /// a subclass reuse the attribute lookups.
    /// </summary>
    public class AdvancedXmlSerializer
    {
        /// <summary>
        /// Writes every attribute that implements IXmlAttributeWithValue as an XML attribute on
        /// aXmlNode, in the order reflection returned them. aPropertyInfo is null for class-level
        /// attributes; for property-level ones anObject is the object that owns the property, not
        /// the property's value.
        /// </summary>
        protected static void AddNodeAttributes(XmlNode aXmlNode, IEnumerable<object> anAttributeArray, object anObject, PropertyInfo aPropertyInfo)
        {
            foreach (var attrib in anAttributeArray.OfType<IXmlAttributeWithValue>())
            {
                var attribute = attrib as XmlDynamicAttribute;
                if (attribute != null)
                {
                    // Target object and property are assigned before Value is read below, so a
                    // dynamic attribute's value reflects the object being written.
                    attribute.TargetObject = anObject;
                    attribute.TargetProperty = aPropertyInfo;
                }
                var attributeName = attrib.Name;
                var attributeValue = attrib.Value;
                DomHelper.AddAttribute(aXmlNode, attributeName, attributeValue);
            }
        }

        /// <summary>
        /// An empty stream returns without touching anObject; the stream must support Length, which
        /// non-seekable streams do not.
        /// </summary>
        public void Deserialize(object anObject, Stream aStream)
        {

            if (aStream.Length == 0)
            {
                return;
            }

            var doc = new XmlDocument();
            doc.Load(aStream);
            Deserialize(anObject, doc);
        }

        public void Deserialize(object anObject, string aFileName)
        {
            var doc = new XmlDocument();
            doc.Load(aFileName);
            Deserialize(anObject, doc);
        }

        /// <summary>
        /// Every load path ends here; anObject is filled in place and must already exist.
        /// </summary>
        public void Deserialize(object anObject, XmlNode aXmlNode)
        {
            // Call the recursive deserialization method
            DoDeserialize(anObject, aXmlNode);
        }

        /// <summary>
        /// Fills aList from the child nodes of the grouping node, matching each child's element
        /// name against the declared item types and calling the list's Add through reflection.
        /// Children that match no declared type, such as text or comment nodes, are passed over.
        /// </summary>
        protected void DeserializeList(object aList, XmlNode aXmlNode, XmlListOptionsAttribute options, XmlListObjectAttribute[] listObjects)
        {
            XmlNode groupNode = null;

            // GroupUnderRoot reads items straight from the list's own element; GroupUnderNode
            // reads them from the first child selected by GroupingNodeName, and nothing is added
            // if that child is absent.
            switch (options.GroupingOption)
            {
                case XmlListGroupingOptions.GroupUnderRoot:
                    groupNode = aXmlNode;
                    break;
                case XmlListGroupingOptions.GroupUnderNode:
                    groupNode = aXmlNode.SelectSingleNode(options.GroupingNodeName);
                    break;
                default:
                    break;
            }

            // Any other grouping option also leaves groupNode null, so the list stays as it was.
            if (groupNode == null)
            {
                return;
            }

            if (listObjects == null)
            {
                throw new Exception("Containers must have a XmlListObjectAttribute");
            }

            var containerType = aList.GetType();

            foreach (XmlNode itemNode in groupNode.ChildNodes)
            {
                XmlListObjectAttribute objAttribute = null;

                // With PreserveClassName an element named Point matches a declared item type whose
                // short Name is Point; with UseCustomName it must equal CustomItemName. When
                // several declarations share a name, the first one wins.
                switch (options.ItemNamingOption)
                {
                    case XmlItemNamingOptions.PreserveClassName:
                        objAttribute = listObjects.FirstOrDefault(p => p.ItemType.Name == itemNode.Name);
                        break;

                    case XmlItemNamingOptions.UseCustomName:
                        objAttribute = listObjects.FirstOrDefault(p => p.CustomItemName == itemNode.Name);
                        break;
                }

                // Found a specification for this object...
                if (objAttribute != null)
                {
                    // Allow lists of strings
                    if (objAttribute.ItemType == typeof(string))
                    {
                        // String items take the element's InnerText directly, since there is no
                        // object to fill.
                        containerType.InvokeMember("Add",
                            BindingFlags.Instance | BindingFlags.Static |
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
                            null, aList, new object[] { itemNode.InnerText });

                    }
                    else
                    {
                        // Other item types need a public parameterless constructor; each new item
                        // is filled recursively before it is added, so the list receives a
                        // finished object.
                        var itemToDeserializeInto = Activator.CreateInstance(objAttribute.ItemType);
                        // Deserialize the item
                        DoDeserialize(itemToDeserializeInto, itemNode);

                        // Add the item to the list
                        containerType.InvokeMember("Add",
                            BindingFlags.Instance | BindingFlags.Static |
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
                            null, aList, new object[] { itemToDeserializeInto });
                    }

                }
            }
        }

        /// <summary>
        /// Parses aXml as a complete document; malformed text throws from LoadXml before anObject
        /// is touched.
        /// </summary>
        public void DeserializeXml(object anObject, string aXml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(aXml);
            Deserialize(anObject, doc);

        }

        // This does the actual "deserializing", which means breaking the XML
        // stream into the constitient parts, so that it can deliver those
        // parts back to the programmer.
        protected void DoDeserialize(object anObject, XmlNode aXmlNode)
        {
            // Properties and dynamic attributes are both read from the document element.
            XmlNode workingNode = aXmlNode is XmlDocument ? (aXmlNode as XmlDocument).DocumentElement : aXmlNode;

            var objectType = anObject.GetType();

            var objAttributes =
                objectType.GetCustomAttributes(typeof (BaseXmlAttribute), true);

            // StringDictionary treats keys case-insensitively by storing them lower-cased, so
            // class-level XmlSkip names match property names whatever their case.
            StringDictionary propsToIgnore = new StringDictionary();

            ListPropertiesToIgnore(objAttributes, propsToIgnore);

            // Class-level XmlDynamicAttribute names are read back only when the object implements
            // IXmlAttributeValueProvider. Each matching XML attribute on the working node is
            // handed over as raw text, and absent ones are left alone.
            IXmlAttributeValueProvider attribValueProvider = anObject as IXmlAttributeValueProvider;
            if (attribValueProvider != null)
            {
                var dynamicAttribs = objAttributes.OfType<XmlDynamicAttribute>();
                foreach (var dynamicAttrib in dynamicAttribs)
                {
                    if (workingNode?.Attributes != null)
                    {
                        var attribNode = workingNode.Attributes[dynamicAttrib.Name];
                        if (attribNode != null)
                        {
                            attribValueProvider.SetXmlAttributeValue(dynamicAttrib.Name, attribNode.Value);

                        }
                    }
                }

            }

            // Get all the available properties for this type
            PropertyInfo[] objectProperties = objectType.GetProperties();

            // Loop through each property...
            foreach (var prop in objectProperties)
            {
                // See if this property should be skipped...
                if (!(propsToIgnore.ContainsKey(prop.Name.ToLowerInvariant())))
                {
                    // Get Attributes 
                    var propAttributes = prop.GetCustomAttributes(typeof (BaseXmlAttribute), true);

                    // Passing true means an XmlSkip with IsReadOnly set does not count here, so
                    // such a property is left out when writing but still read back when loading.
                    bool hasSkipAttribute = IncludesIgnoreAttribute(propAttributes, true);

                    if (!(hasSkipAttribute))
                    {
                        // Get the property's serialization name...
                        var serializationName = GetSerializationName(prop.DeclaringType, prop, propAttributes);

                        // Try to get a node based on the serialization name specified...
                        if (workingNode != null)
                        {
                            // The serialization name acts as an XPath relative to the working
                            // node, so it selects the first child element with that name; a
                            // missing element leaves the property unchanged.
                            XmlNode propertyNode = workingNode.SelectSingleNode(serializationName);

                            if (propertyNode != null)
                            {
                                // Get the value
                                var nodeValue = propertyNode.InnerText;
                                // A value map translates the stored text before any type
                                // conversion, matching MapToXml on the way out.
                                var valueMapAttribute = GetValueMap(propAttributes);
                                if (valueMapAttribute != null)
                                {
                                    nodeValue = valueMapAttribute.MapFromXml(nodeValue);
                                }

                                object newValue = null;

                                // What type of property are we dealing with...
                                Type propType = prop.PropertyType;

                                if (propType == typeof(string))
                                {
                                    newValue = nodeValue;
                                }
                                else if (propType == typeof (uint))
                                {
                                    // Parse failures are rethrown with the property name appended,
                                    // keeping the original as the inner exception; int and enum
                                    // follow the same pattern.
                                    try
                                    {
                                        newValue = uint.Parse(nodeValue);
                                    }
                                    catch (Exception exp)
                                    {
                                        throw new Exception(exp.Message + " (Property: " + prop.Name + ")", exp);
                                    }
                                }
                                else if (propType == typeof (int))
                                {
                                    try
                                    {
                                        newValue = int.Parse(nodeValue);
                                    }
                                    catch (Exception exp)
                                    {
                                        throw new Exception(exp.Message + " (Property: " + prop.Name + ")", exp);
                                    }
                                }
                                else if (propType == typeof (bool))
                                {
                                    // A one-character value is false only when it is 0, so 1, 0
                                    // and Y give true, false and true. Longer text goes to
                                    // bool.Parse, which accepts true or false in any case and
                                    // throws otherwise, including on empty text.
                                    if (nodeValue.Length == 1)
                                    {
                                        newValue = nodeValue != "0";
                                    }
                                    else
                                    {
                                        newValue = bool.Parse(nodeValue);
                                    }
                                }
                                else if (propType.IsEnum)
                                {
                                    // Empty text leaves newValue null, so the enum property keeps
                                    // its current value; name matching ignores case.
                                    if (nodeValue.Length > 0)
                                    {
                                        try
                                        {
                                            newValue = Enum.Parse(propType, nodeValue, true);
                                        }
                                        catch (Exception exp)
                                        {
                                            throw new Exception(exp.Message + " (Property: " + prop.Name + ")", exp);
                                        }
                                    }

                                }
                                else if (propType.IsClass)
                                {
                                    // An element's InnerText joins all of its descendant text, so
                                    // an object element whose children are all empty is skipped
                                    // and the property is left as it is.
                                    if (string.IsNullOrEmpty(nodeValue))
                                    {
                                        continue;
                                    }
                                    // An existing instance is reused and filled in place. Only a
                                    // null property gets a new instance, which needs a
                                    // parameterless constructor and a writable property.
                                    newValue = prop.GetValue(anObject, null);

                                    if (newValue == null)
                                    {
                                        if (prop.CanWrite)
                                        {
                                            newValue = Activator.CreateInstance(propType.UnderlyingSystemType);
                                        }
                                        else
                                        {
                                            throw new Exception("Cannot write property: " + prop.Name);
                                        }
                                    }

                                    // The text goes to the object's own SetValue only when the
                                    // property carries XmlClassValue and the value implements
                                    // IXmlClassValueProvider; otherwise the property element is
                                    // deserialized as a nested object.
                                    if (ObjectArrayExtension.Select<XmlClassValue>(propAttributes) != null && (newValue is IXmlClassValueProvider))
                                    {
                                        IXmlClassValueProvider provider = (IXmlClassValueProvider)newValue;
                                        provider.SetValue(nodeValue);
                                    }
                                    else
                                    {
                                        DoDeserialize(newValue, propertyNode);
                                    }
                                }
                                else
                                {
                                    // Any other type, such as double, DateTime or a nullable
                                    // struct, needs an XmlFormat attribute to convert the text
                                    // back, or loading stops with an exception naming the type,
                                    // node and text.
                                    XmlFormat customWrittenAttrib = ObjectArrayExtension.Select<XmlFormat>(propAttributes) as XmlFormat;
                                    if (customWrittenAttrib != null)
                                    {
                                        newValue = customWrittenAttrib.ConvertBack(anObject, nodeValue, prop);
                                    }
                                    else
                                    {
                                        throw new Exception(
                                            $"Unexpected property of type {prop.PropertyType.Name} in node {propertyNode.Name}. Value '{propertyNode.InnerText}'");
                                    }
                                }

                                // Null results, such as empty enum text, are not assigned, and
                                // neither are read-only properties; a reused object is assigned
                                // back as the same instance.
                                if ((newValue != null) && prop.CanWrite)
                                {
                                    prop.SetValue(anObject, newValue, null);
                                }
                            }
                        }
                    }
                }
            }
            // Check for design clas that support lists
            if (anObject is IList)
            {
                // List items are read after all properties, using the class's
                // XmlListOptionsAttribute, or a default one when it has none.
                XmlListOptionsAttribute options;
                GetlistOptionsAttribute(objAttributes, out options);

                XmlListObjectAttribute[] listObjects;

                GetlistObjectsAttributes(objAttributes, out listObjects);

                DeserializeList(anObject, workingNode, options, listObjects);
            }
        }

        /// <summary>
        /// Serialize the specified node as a root node, node child nodes
        /// </summary>
        /// <param name="anObject"></param>
        /// <param name="aParentNode"></param>
        /// <param name="userDefinedRootName"></param>
        /// <param name="aIndex"></param>
        protected XmlNode DoSerialize(object anObject, XmlNode aParentNode, string userDefinedRootName, int aIndex = -1)
        {
            // Create a string dictionary containing all properties we do not
            // wish to include in the serialization...
            StringDictionary propsToIgnore = new StringDictionary();

            var objectType = anObject.GetType();

            var objAttributes =
                objectType.GetCustomAttributes(typeof(BaseXmlAttribute), true);

            // A non-empty userDefinedRootName wins; otherwise the type name or its XmlRename is
            // used. The document root and list items without a custom name pass an empty string,
            // so both fall back to the type name.
            string serializationName = userDefinedRootName != "" ? userDefinedRootName : GetSerializationName(anObject.GetType(), null, objAttributes);

            // When a class-level XmlDynamicSkip says skip for this object, null is returned before
            // any node is created; the property loop checks for null before adding attributes.
            if (IncludesDynamicIgnoreAttribute(objAttributes, null, anObject))
            {
                return null;
            }

            // Create a node with the calss type name...
            XmlNode classNode = DomHelper.AddChildNode(aParentNode,
                                                       serializationName,
                                                       "");

            // Strings and enums are written as the node's text
            if (objectType == typeof(string) || objectType.IsEnum)
            {
                // Strings and enums become text-only elements. Returning here also stops a string,
                // which is IEnumerable, from being written character by character by
                // SerializeEnumerable.
                classNode.InnerText = anObject.ToString();
                return classNode;
            }

            // Save non-properties attributes like: [XmlProperty(value="total")]
            AddNodeAttributes(classNode, objAttributes, anObject, null);

            // Check to see if the class type should include the index as an attribute
            if (aIndex > -1)
            {
                // The index becomes a Num attribute, for example Num="2" for the third item.
                DomHelper.AddAttribute(classNode, "Num", aIndex.ToString());
            }

            // Get all the properties in the specified type
            PropertyInfo[] props;

            var enumerable = anObject as IEnumerable;

            ListPropertiesToIgnore(objAttributes, propsToIgnore);

            // XmlStaticNode entries are added as fixed child elements ahead of all property
            // elements.
            foreach (var attrib in objAttributes.OfType<XmlStaticNode>())
            {
                DomHelper.AddChildNode(classNode, attrib.Name, attrib.Value);
            }

            props = GetSequencedProperties(anObject);

            // Loop throuh all the properties in the specific type...
            if (props != null)
            {
                foreach (var prop in props)
                {
                    XmlNode propertyNode = null;
                    if (!propsToIgnore.ContainsKey(prop.Name.ToLowerInvariant()))
                    {
                        // Indexers, such as a list's Item property, are skipped, because GetValue
                        // without index arguments cannot read them.
                        if (prop.GetIndexParameters().Length == 0)
                        {
                            var propAttributes = prop.GetCustomAttributes(typeof(BaseXmlAttribute), true);

                            // Passing false means any XmlSkip excludes the property from output,
                            // whatever its IsReadOnly setting.
                            if (!IncludesIgnoreAttribute(propAttributes, false) && !IncludesDynamicIgnoreAttribute(propAttributes, prop, anObject))
                            {
                                var value = prop.GetValue(anObject, null);

                                // Handle value types (things like:  int, string, etc.)
                                if (prop.PropertyType.IsValueType || prop.PropertyType == typeof(string))
                                {
                                    serializationName = GetSerializationName(prop.DeclaringType, prop, propAttributes);

                                    // Dont serialize null fields
                                    if (value != null)
                                    {
                                        // For value types and strings the order of choice is value
                                        // map first, then XmlFormat, then XmlDefault, then plain
                                        // ToString; when both XmlFormat and XmlDefault are
                                        // present, Check is applied to the XmlFormat output.
                                        var valueMapAttribute = GetValueMap(propAttributes);
                                        if (valueMapAttribute == null)
                                        {
                                            XmlFormat customWrittenAttrib = ObjectArrayExtension.Select<XmlFormat>(propAttributes) as XmlFormat;
                                            if (customWrittenAttrib == null)
                                            {
                                                if (ObjectArrayExtension.Select<XmlDefault>(propAttributes) != null)
                                                {
                                                    var defAttrib = ObjectArrayExtension.Select<XmlDefault>(propAttributes) as XmlDefault;
                                                    propertyNode = DomHelper.AddChildNode(classNode, serializationName, defAttrib.Check(value).ToString());
                                                }
                                                else
                                                {
                                                    propertyNode = DomHelper.AddChildNode(classNode, serializationName, value.ToString());
                                                }
                                            }
                                            else
                                            {
                                                var valueString = customWrittenAttrib.Convert(value);
                                                if (ObjectArrayExtension.Select<XmlDefault>(propAttributes) != null)
                                                {
                                                    var defAttrib = ObjectArrayExtension.Select<XmlDefault>(propAttributes) as XmlDefault;
                                                    propertyNode = DomHelper.AddChildNode(classNode, serializationName, defAttrib.Check(valueString).ToString());
                                                }
                                                else
                                                {
                                                    propertyNode = DomHelper.AddChildNode(classNode, serializationName, valueString);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            propertyNode = DomHelper.AddChildNode(classNode, serializationName, valueMapAttribute.MapToXml(value.ToString()));
                                        }
                                    }
                                    else // doesn't have a value, output empty node
                                    {
                                        // On loading, a string property written this way receives
                                        // an empty string rather than null.
                                        propertyNode = DomHelper.AddChildNode(classNode, serializationName, "");
                                    }
                                }
                                else if (value == null) // doesn't have a value, output empty node
                                {
                                    // A null object property is also written as an empty element,
                                    // and on loading its empty text makes DoDeserialize skip the
                                    // property.
                                    serializationName = GetSerializationName(prop.DeclaringType, prop, propAttributes);

                                    propertyNode = DomHelper.AddChildNode(classNode, serializationName, "");
                                }
                                else // Handle other types
                                {
                                    // Any value that implements IXmlClassValueProvider is written
                                    // as its GetValue text, with or without an XmlClassValue
                                    // attribute; reading it back through SetValue does need that
                                    // attribute.
                                    var xmlvalueProvider = value as IXmlClassValueProvider;
                                    if (xmlvalueProvider != null) // Class should provide value
                                    {
                                        serializationName = GetSerializationName(prop.DeclaringType, prop, propAttributes);
                                        propertyNode = DomHelper.AddChildNode(classNode, serializationName, xmlvalueProvider.GetValue());
                                    }
                                    else // Class or structure should be rerursed
                                    {
                                        // Nested objects recurse under the property's
                                        // serialization name; a dynamically skipped object returns
                                        // null and so gets no attributes below.
                                        propertyNode = DoSerialize(value, classNode, GetSerializationName(prop.DeclaringType, prop, propAttributes));
                                    }
                                }

                                if (propertyNode != null)
                                {
                                    // Property-level attributes receive the owning object and its
                                    // PropertyInfo, not the property value.
                                    AddNodeAttributes(propertyNode, propAttributes, anObject, prop);
                                }
                            }
                        }
                    }
                }
            }

            // The items of an enumerable object are written after all of its properties, inside
            // the same element.
            if (enumerable != null)
            {
                XmlListOptionsAttribute options;

                GetlistOptionsAttribute(objAttributes, out options);

                XmlListObjectAttribute[] listObjects;

                GetlistObjectsAttributes(objAttributes, out listObjects);

                SerializeEnumerable(enumerable, classNode, options, listObjects);
            }
            return classNode;
        }

        /// <summary>
        /// Returns the properties in write order. Without XmlSequenceable this is GetProperties
        /// order. With Numberical, only XmlSequence properties are placed, each at the index given
        /// by its Order, optionally followed by the rest sorted by name; any other Sequence sorts
        /// all of them by name. Descending reverses the whole result at the end.
        /// </summary>
        private static PropertyInfo[] GetSequencedProperties(object source)
        {
            Type objectType = source.GetType();
            object[] seqenceAttributes =
                objectType.GetCustomAttributes(typeof(XmlSequenceable), true);
            var sequenceAttribute = seqenceAttributes.FirstOrDefault(q => q is XmlSequenceable) as XmlSequenceable;

            if (sequenceAttribute == null)
            {
                return objectType.GetProperties();
            }

            PropertyInfo[] results;

            if (sequenceAttribute.Sequence == Sequence.Numberical)
            {
                // Get sequenced properties
                var props = new List<PropertyInfo>();

                foreach (var prop in objectType.GetProperties())
                {
                    object[] sequAttributes = prop.GetCustomAttributes(typeof(XmlSequence), true);

                    if (sequAttributes.FirstOrDefault(q => q is XmlSequence) is XmlSequence)
                    {
                        props.Add(prop);
                    }
                }

                // Initilaize the proper length array
                results = new PropertyInfo[props.Count()];

                foreach (var prop in props)
                {
                    var attrib = prop.GetCustomAttributes(typeof(XmlSequence), true).FirstOrDefault(q => q is XmlSequence) as XmlSequence;
                    // Each Order must be unique and within 0..count-1 because it is used as the
                    // array index; properties A, B and C with Order 2, 0 and 1 give [B, C, A].
                    if (attrib != null) results[attrib.Order] = prop;
                }
                // Unsequenced properties are appended in name order after the sequenced block,
                // skipping those already placed, so [B, C, A] plus D and E gives [B, C, A, D, E].
                if (sequenceAttribute.IncludeUnsequencedProperties)
                {
                    // What remains
                    props = new List<PropertyInfo>(objectType.GetProperties());

                    // Copy results to another list
                    var newResult = new List<PropertyInfo>(results);

                    // sort remains by name
                    foreach (var item in props.OrderBy(q => q.Name).Where(item => !newResult.Contains(item)))
                    {
                        newResult.Add(item);
                    }
                    results = newResult.ToArray();
                }
            }
            else
            {
                var querySortedProps =
                    from item in new List<PropertyInfo>(objectType.GetProperties())
                    orderby item.Name
                    select item;
                results = querySortedProps.ToArray();
            }

            if (sequenceAttribute.Order != Order.Descending)
            {
                return results;
            }
            // The reversal covers the appended properties too, so the example above becomes [E, D,
            // A, C, B].
            return results.AsEnumerable().Reverse().ToArray();
        }

        /// <summary>
        /// The first XmlDynamicSkip decides at run time through Value(anObject, prop), where prop
        /// is null for class-level checks; without one, nothing is skipped.
        /// </summary>
        private static bool IncludesDynamicIgnoreAttribute(object[] propAttributes, PropertyInfo prop, object anObject)
        {
            var ignoreAttribute = ObjectArrayExtension.Select<XmlDynamicSkip>(propAttributes) as XmlDynamicSkip;
            return ignoreAttribute != null && ignoreAttribute.Value(anObject, prop);
        }

        /// <summary>
        /// Uses the first XmlListOptionsAttribute, or returns a default-constructed instance when
        /// there is none, so options is never null.
        /// </summary>
        protected static void GetlistOptionsAttribute(IEnumerable<Object> anAttribuesArray, out XmlListOptionsAttribute options)
        {
            foreach (XmlListOptionsAttribute attrib in anAttribuesArray.OfType<XmlListOptionsAttribute>())
            {
                options = attrib;
                return;
            }
            options = new XmlListOptionsAttribute();
        }

        /// <summary>
        /// Returns every XmlListObjectAttribute, or an empty array when there are none.
        /// </summary>
        protected static void GetlistObjectsAttributes(IEnumerable<Object> anAttribuesArray, out XmlListObjectAttribute[] listObjects)
        {
            listObjects = anAttribuesArray.OfType<XmlListObjectAttribute>().ToArray();
        }

        /// <summary>
        /// Starts from the property name, or from the type name when aPropInfo is null, and cuts
        /// off a generic arity suffix, so List`1 becomes List. The first XmlRename replaces the
        /// result outright.
        /// </summary>
        protected static string GetSerializationName(Type aType, PropertyInfo aPropInfo, IEnumerable<Object> anXmlAttributesArray)
        {
            string serializationName = (aPropInfo == null) ? aType.Name : aPropInfo.Name;

            var backTickPosition = serializationName.IndexOf('`');
            if (backTickPosition >= 0)
            {
                serializationName = serializationName.Substring(0, backTickPosition);
            }

            foreach (XmlRename attrib in anXmlAttributesArray.OfType<XmlRename>())
            {
                return attrib.Name;
            }

            return serializationName;
        }

        protected static XmlValueMapAttribute GetValueMap(IEnumerable<object> anAttribuesArray)
        {
            return anAttribuesArray.OfType<XmlValueMapAttribute>().FirstOrDefault();
        }

        /// <summary>
        /// Only the first XmlSkip counts. With anIncludeReadOnly false any XmlSkip means skip; with
        /// true it means skip unless IsReadOnly is set.
        /// </summary>
        protected static bool IncludesIgnoreAttribute(IEnumerable<Object> anAttribuesArray, bool anIncludeReadOnly = false)
        {
            foreach (var attrib in anAttribuesArray.OfType<XmlSkip>())
            {
                return anIncludeReadOnly ? !attrib.IsReadOnly : true;
            }

            return false;
        }

        /// <summary>
        /// Each class-level XmlSkip names one property to leave out. StringDictionary.Add throws on
        /// a duplicate name, including names that differ only in case.
        /// </summary>
        protected static void ListPropertiesToIgnore(IEnumerable<Object> anAttribuesArray,
                                                     StringDictionary aDictionary)
        {
            foreach (XmlSkip attrib in anAttribuesArray.OfType<XmlSkip>())
            {
                aDictionary.Add(attrib.Name, null);
            }
        }

        /// <summary>
        /// The document is built entirely in memory and saved only afterwards, so nothing reaches
        /// the stream if DoSerialize throws.
        /// </summary>
        public void Serialize(object anObject, Stream aStream)
        {
            var doc = new XmlDocument();
            Serialize(anObject, doc);
            doc.Save(aStream);

        }

        public void Serialize(object anObject, string aFileName)
        {
            var doc = new XmlDocument();
            Serialize(anObject, doc);
            doc.Save(aFileName);
        }

        /// <summary>
        /// Passing string.Empty makes the root element take the object's type name or XmlRename.
        /// </summary>
        public void Serialize(object anObject, XmlNode aXmlNode)
        {
            DoSerialize(anObject, aXmlNode, string.Empty);
        }

        /// <summary>
        /// Writes each item of anEnumerable under the grouping node, naming it by its full type
        /// name or by the custom name declared for the item's exact type.
        /// </summary>
        protected void SerializeEnumerable(IEnumerable anEnumerable,
                                           XmlNode aXmlNode,
                                           XmlListOptionsAttribute options,
                                           XmlListObjectAttribute[] listObjects)
        {

            if (listObjects == null)
            {
                throw new Exception("Containers must have a XmlListObjectAttribute");
            }

            XmlNode groupNode = null;

            // GroupUnderRoot places items directly in the collection's element; GroupUnderNode
            // first adds a child named GroupingNodeName and places them there.
            switch (options.GroupingOption)
            {
                case XmlListGroupingOptions.GroupUnderRoot:
                    groupNode = aXmlNode;
                    break;
                case XmlListGroupingOptions.GroupUnderNode:
                    groupNode = DomHelper.AddChildNode(aXmlNode, options.GroupingNodeName, string.Empty);
                    break;
            }

            // If there are items the attribute list, serialize them...
            IEnumerator en = anEnumerable.GetEnumerator();
            en.Reset();
            // i counts every position, null items included, so Num values match positions; for [a,
            // null, b] the written items get Num 0 and 2.
            int i = 0;
            while (en.MoveNext())
            {
                string customName = string.Empty;

                // Figure out name of the item
                if (en.Current != null)
                {
                    var currentType = en.Current.GetType();

                    // Matching uses the exact runtime type, so a subclass of a declared item type
                    // finds no entry.
                    XmlListObjectAttribute listAttrib = listObjects.FirstOrDefault(p => p.ItemType == currentType);

                    switch (options.ItemNamingOption)
                    {
                        case XmlItemNamingOptions.PreserveClassName:
                            // Type.ToString gives the namespace-qualified name, for example
                            // Demo.Point rather than Point.
                            customName = currentType.ToString();
                            break;

                        case XmlItemNamingOptions.UseCustomName:
                            // Without a matching declaration, customName stays empty and
                            // DoSerialize falls back to the item's type name or XmlRename.
                            if (listAttrib != null)
                                customName = listAttrib.CustomItemName;
                            break;
                    }
                }

                // Check to see if the item should include an index attribute
                if (en.Current == null)
                {
                    // nothing to write for an empty item
                }
                else if (options.AddItemIndexNumber)
                {
                    DoSerialize(en.Current, groupNode, customName, i);
                }
                else
                {
                    DoSerialize(en.Current, groupNode, customName);
                }

                i++;
            }
        }
    }
}
