/*
 * Emits an assignment statement that sets a property to the text of a call argument.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;

namespace SELTARIX.Locale
{
	public class SourcePropertySetter:SourceCommand
	{
		public SourceCallParameter Value
		{
			get;set;
		}
		public SourceProperty Property
		{
			get;set;
		}

		public SourcePropertySetter(SourceProperty property, SourceCallParameter value)
		{
			Value=value;
			Property=property;
		}

		public override void addToSource(System.Text.StringBuilder sb, string indent)
		{
			sb.Append(indent+Property.Name+" = ");
			// Null is passed as the parameter, so Value must be set. For example, Title with
			// SourceCustom "\"x\"" gives Title = "x";.
			Value.addToSource(null, sb);
			sb.AppendLine(";");
		}
	}

}
