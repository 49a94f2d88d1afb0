/*
 * Wraps an XElement, or an XDocument when no element is set, for lenient reading and writing of
 * XML values. Lookups by local name go through Descendants and Descendant. When a child is
 * missing, Descendant appends an empty child and flags its wrapper ElementNotFound, so reads
 * return null or a default instead of failing. Typed reads parse element text or attributes into
 * bool, double, int, DateTime or any IConvertible type. SetValue writes dates in the same yyyyMMdd
 * form that GetValueAs reads. Reading a missing element therefore changes the underlying tree.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SELTARIX.Locale;


namespace SELTARIX.Library.Classes
{
    public class CustomXElement
    {
        protected string name { get; set; }

        public CustomXElement(XElement xElement, XDocument xDocument)
        {
            XElement = xElement;
            XDocument = xDocument;
        }

        /// <summary>
        /// Creates a detached element with no document; it joins a tree only when AddElement
        /// appends it to a parent.
        /// </summary>
        public CustomXElement(string name)
        {
            XElement = new XElement(name);
        }

        public bool ElementNotFound { get; set; }

        public XElement XElement { get; set; }

        public XDocument XDocument { get; set; }

        public string Value {
            get {
                return GetValue();
            }
            set {
                SetValue(value);
            }
        }

        /// <summary>
        /// Uses the protected name when it is set, otherwise the element's local name without its
        /// namespace.
        /// </summary>
        public string Name { get { return name ?? XElement.Name.LocalName; } }

        public CustomXElement this[string index] {
            get {
                return Descendant(index, true);
            }
        }

        /// <summary>
        /// Keeps only direct children whose local name matches, in any namespace. When XElement is
        /// null, the Parent == null filter selects the document's root element.
        /// </summary>
        public System.Collections.Generic.List<CustomXElement> Descendants(string localName)
        {
            return (XElement == null ? XDocument.Descendants() : XElement.Descendants())
                    .Where(m => (m.Name.LocalName == localName) && m.Parent == XElement)
                    .Select(m => new CustomXElement(m, XDocument)).ToList();     
        }

        /// <summary>
        /// Returns the single matching child; two or more matches make SingleOrDefault throw
        /// InvalidOperationException. A missing child is created and appended under XElement, and
        /// only the returned wrapper carries ElementNotFound. A later lookup of the same name
        /// therefore finds the new empty child unflagged and reads an empty string.
        /// </summary>
        public CustomXElement Descendant(string localName, bool required = false)
        {
            var desc = Descendants(localName).SingleOrDefault();
            if (desc == null)
            {
                var element = AddElement(localName);
                element.ElementNotFound = true;
                return element;
            }
            return desc;
        }

        public string GetAttributeValue(string attribute, bool required = false)
        {
            // Attributes match by local name only. An absent attribute, or any read on a not-found
            // wrapper, gives null.
            var value = ElementNotFound ? null : XElement.Attributes().SingleOrDefault(m => m.Name.LocalName == attribute)?.Value;
            if (required && value == null)
            {
                throw new Exception(Texts.Format("XML Element " + Name + " muss einen Wert haben.", new object[0]));
            }
            return value;
        }

        /// <summary>
        /// Null or empty text returns defaultValue before any parsing. A bool accepts exactly "Y"
        /// or "N", or true and false in any casing; anything else throws NotImplementedException.
        /// Numbers parse with the current culture, so "1,5" is 1.5 under a comma-decimal culture.
        /// </summary>
        public T GetAttributeValueAs<T>(string attribute, bool required = false, T defaultValue = default(T))
        {
            T value;
            var str = GetAttributeValue(attribute, required);
            if (string.IsNullOrEmpty(str))
            {
                value = defaultValue;
            }
            else if (typeof(T) == typeof(bool) || typeof(T) == typeof(bool?))
            {
                if (str == "Y" || str?.ToLower() == "true")
                {
                    value = (T)(object)true;
                }
                else if (str == "N" || str?.ToLower() == "false")
                {
                    value = (T)(object)false;
                }
                else
                {
                    throw new NotImplementedException(str);
                }
            }
            else if (typeof(T) == typeof(double) || typeof(T) == typeof(double?))
            {
                value = (T)(object)Convert.ToDouble(str);
            }
            else if (typeof(T) == typeof(int) || typeof(T) == typeof(int?))
            {
                value = (T)(object)Convert.ToInt32(str);
            }
            else
            {
                value = (T)Convert.ChangeType(str, typeof(T));
            }
            return value;
        }

        public string GetValue(bool required = false)
        {
            // An existing but empty element yields an empty string, which passes the required
            // check; only a not-found wrapper gives null.
            var value = ElementNotFound ? null : this.XElement.Value;
            if (required && value == null)
            {
                throw new Exception(Texts.Format("XML Element "+ Name + " muss einen Wert haben.", new object[0]));
            }
            return value;
        }

        /// <summary>
        /// Follows the same flow as GetAttributeValueAs but parses with the given culture, which
        /// defaults to the current one. A bool also accepts "j", and all letters compare without
        /// case. A DateTime must be in the eight-digit yyyyMMdd form that ParseExact expects.
        /// </summary>
        public T GetValueAs<T>(bool required = false, T defaultValue = default(T), CultureInfo culture = null)
        {
            if (culture == null)
            {
                culture = System.Globalization.CultureInfo.CurrentCulture;
            }
            T value;
            var str = GetValue(required);
            if (string.IsNullOrEmpty(str))
            {
                value = defaultValue;
            }
            else if (typeof(T) == typeof(bool) || typeof(T) == typeof(bool?))
            {
                if (str?.ToLower() == "y" || str?.ToLower() == "true" || str?.ToLower() == "j")
                {
                    value = (T)(object)true;
                }
                else if (str?.ToLower() == "n" || str?.ToLower() == "false")
                {
                    value = (T)(object)false;
                }
                else
                {
                    throw new NotImplementedException(str);
                }
            }
            else if (typeof(T) == typeof(double) || typeof(T) == typeof(double?))
            {
                value = (T)(object)Convert.ToDouble(str, culture);
            }
            else if (typeof(T) == typeof(int) || typeof(T) == typeof(int?))
            {
                value = (T)(object)Convert.ToInt32(str, culture);
            }
            else if (typeof(T) == typeof(DateTime) || typeof(T) == typeof(DateTime?))
            {
                value = (T)(object)DateTime.ParseExact(str, "yyyyMMdd", culture);
            }
            else
            {
                value = (T)Convert.ChangeType(str, typeof(T), culture);
            }
            return value;
        }

        /// <summary>
        /// Appends a new child to this element and returns its wrapper, which holds no XDocument
        /// reference.
        /// </summary>
        public CustomXElement AddElement(string localName)
        {
            var element = new CustomXElement(localName);
            this.XElement.Add(element.XElement);
            return element;
        }

        public void AddElementWithValue(string localName, object value)
        {
            var element = AddElement(localName);
            element.SetValue(value);
        }

        /// <summary>
        /// A null value leaves the element unchanged. A DateTime is written as yyyyMMdd; other
        /// values go to XElement.SetValue as their text form.
        /// </summary>
        public void SetValue(object value)
        {
            if (value != null)
            {
                if (value is System.DateTime || value is System.DateTime?)
                {
                    value = ((DateTime)value).ToString("yyyyMMdd");
                }
                this.XElement.SetValue(value);
            }
        }

        public override string ToString()
        {
            return XElement.ToString();
        }
    }
}
