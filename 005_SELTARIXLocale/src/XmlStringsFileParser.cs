/*
 * Walks an XML tree depth-first and passes each "string" element that has a name attribute and
 * non-empty inner text to foundText. The key is "xml.strings." followed by the name, so name="ok"
 * gives "xml.strings.ok", and the result is then tagged with the name.
 */
using System.Xml;

namespace SELTARIX.Locale
{
	public class XmlStringsFileParser : XmlFileParser
	{
		public XmlStringsFileParser(string filename) : base(filename) { }

		public override bool parseXml(XmlElement xmlElement)
		{
			if (xmlElement.Name == "string" &&
				xmlElement.Attributes["name"] != null &&
				!string.IsNullOrEmpty(xmlElement.InnerText))
			{
				SourceText text = foundText("xml.strings." + xmlElement.Attributes["name"].Value, xmlElement.InnerText, null);
				text.Tag = xmlElement.Attributes["name"].Value;
			}

			foreach (XmlNode n in xmlElement.ChildNodes)
			{
				if (n is XmlElement) parseXml(n as XmlElement);
			}

			return true;
		}
	}
}
