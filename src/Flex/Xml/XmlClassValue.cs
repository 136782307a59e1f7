/*
 * Marks a property or class whose object writes and reads its own text through
 * IXmlClassValueProvider.
 */
using System;

namespace Flex.Xml
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class XmlClassValue : XmlNamedAttribute
    {
        
        public XmlClassValue()
            : this(string.Empty)
        {
        }

        public XmlClassValue(string aName)
            : base(aName)
        {
        }

        #region Properties
        /// <summary>
        /// Reading requires TargetObject to be set and to implement IXmlClassValueProvider; a null
        /// target throws, and any assigned value is discarded.
        /// </summary>
        public string Value
        {
            get
            {
                if(TargetObject == null)
                {
                    throw new Exception("TargetObject is NULL");
                }

                IXmlClassValueProvider provider = (IXmlClassValueProvider) TargetObject;

                return provider.GetValue();
            }
            set {}
        }

        public object TargetObject
        {
            set;
            get;
        }


        #endregion

    }

}
