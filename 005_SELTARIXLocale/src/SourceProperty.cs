/*
 * Describes an auto-property and writes its declaration line.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace SELTARIX.Locale
{
	public class SourceProperty:SourceBase
	{
		public string Name
		{
			get;set;
		}

		public string Typename
		{
			get;set;
		}

		public SourceModifier Modifier
		{
			get;set;
		}

		public SourceProperty(string typename, string name, SourceModifier modifier)
		{
			Name=name;
			Typename=typename;
			Modifier=modifier;
		}

		public void addToSource(System.Text.StringBuilder sb, string indent)
		{
			// The modifier text comes from Description in SourceBase. If it yields "public",
			// Typename "string" and Name "Title" give "public string Title {get;set;}".
			sb.AppendLine(indent+Description(Modifier)+" "+Typename+" "+Name+" {get;set;}");
		}
	}

}
