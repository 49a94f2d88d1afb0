/*
 * Emits a single-line comment statement into generated source.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace SELTARIX.Locale
{
	public class SourceComment:SourceCommand
	{
		protected string s;
		public SourceComment(string s)
		{
			this.s=s;
		}

		public override void addToSource(System.Text.StringBuilder sb,string indent)
		{
			// The text follows the indent, a space and the comment marker, and the line is then
			// ended.
			sb.AppendLine(indent+" // "+s);
		}
	}

}
