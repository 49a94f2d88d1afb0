/*
 * Holds a typed variable with an optional value text. addToSource appends only Value, while
 * addDeclarationToSource appends the type and name, as used in a parameter list.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;

namespace SELTARIX.Locale
{
	public class SourceVariable:SourceBase
	{
		public string Typename
		{
			get;set;
		}

		public string Name
		{
			get;set;
		}
		public string Value
		{
			get;set;
		}

		/// <summary>
		/// The value defaults to null, in which case addToSource appends nothing.
		/// </summary>
		public SourceVariable(string typename, string name, string value=null)
		{
			Name=name;
			Typename=typename;
			Value=value;
		}

		public void addToSource(SourceParameter parameter, System.Text.StringBuilder sb)
		{
			sb.Append(Value);
		}

		public void addDeclarationToSource(System.Text.StringBuilder sb)
		{
			sb.Append(Typename+" "+Name);
		}

		public bool IsString 
		{ 
			get
			{
				// The match is case-sensitive, so only exactly "string" counts, not "String" or
				// "System.String".
				return string.Compare(Typename, "string")==0;
			}
		}
	}

}
