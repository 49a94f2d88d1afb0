using System.Collections.Generic;
using System.Xml;

namespace SELTARIX.Locale
{
	public class LangTexts : List<LangText>
	{
	}

	/// <summary>
	/// One text of a language pack: the element is named after Id (else "text"), holds the
	/// original in the attribute "original" and the translation as its content.
	/// </summary>
	public class LangText
	{
		public string Id { get; set; }
		public string Original { get; set; }
		public string Translation { get; set; }
		public bool Deprecated { get; set; }

		public bool LoadFromXml(XmlElement xmlElement)
		{
			Id = xmlElement.Name == "text" ? null : xmlElement.Name;
			Original = xmlElement.GetAttribute("original");
			Translation = xmlElement.InnerText;
			Deprecated = xmlElement.GetAttribute("deprecated") == "1";
			return true;
		}

		public bool SaveToXml(XmlElement xmlElement, XmlDocument document)
		{
			xmlElement.SetAttribute("original", Original);
			if (Deprecated) xmlElement.SetAttribute("deprecated", "1");
			xmlElement.InnerText = Translation ?? "";
			return true;
		}
	}
}
