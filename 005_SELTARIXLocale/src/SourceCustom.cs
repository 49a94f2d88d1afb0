/*
 * Supplies a call argument whose source text is given verbatim.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;

namespace SELTARIX.Locale
{
	public class SourceCustom:SourceCallParameter
	{
		public string s
		{
			get;set;
		}

		/// <summary>
		/// Name is left null for an unnamed argument.
		/// </summary>
		public SourceCustom(string s):base(null)
		{
			this.s=s;
		}

		public SourceCustom(string name, string s):base(name)
		{
			this.s=s;
		}

		public override void addToSource(SourceParameter parameter, System.Text.StringBuilder sb)
		{
			// The parameter is ignored, and s is appended as is, without quoting or escaping.
			sb.Append(s);
		}
	}

}
