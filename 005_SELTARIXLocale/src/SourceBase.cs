/*
 * Builds C# source text into a shared StringBuilder. SourceClass writes a class header whose
 * modifier word is the [Description] text of its SourceModifier value, then its properties, then a
 * parameterless constructor holding its commands. Each nested part is written with one more tab of
 * indent than its parent.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;

namespace SELTARIX.Locale
{
	public class SourceBase
	{
		/// <summary>
		/// The [Description] text of an enum value, "" if it has none.
		/// </summary>
		protected string Description(Enum value)
		{
			// An enum value with no field of that name, such as a number not declared in the enum
			// (its ToString gives digits), gives a null field and so "".
			var field = value.GetType().GetField(value.ToString());
			var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
			return attribute == null ? "" : attribute.Description;
		}
	}

	public class SourceParameter
	{
	}

	/// <summary>
	/// A class with properties and a constructor holding the commands.
	/// </summary>
	public class SourceClass:SourceBase
	{
		public string Name { get; set; }
		public SourceModifier Modifier { get; set; }
		public List<SourceProperty> Properties { get; } = new List<SourceProperty>();
		public List<SourceCommand> Commands { get; } = new List<SourceCommand>();

		public SourceClass(string name, SourceModifier modifier = SourceModifier.Public)
		{
			Name=name;
			Modifier=modifier;
		}

		public void addToSource(StringBuilder sb, string indent)
		{
			// Every line is ended with "\r\n", whatever the platform's newline is.
			sb.Append(indent+Description(Modifier)+" class "+Name+"\r\n");
			sb.Append(indent+"{\r\n");
			foreach(SourceProperty p in Properties)
				p.addToSource(sb, indent+"\t");
			// The constructor is written only when there is at least one command; with none, the
			// class holds just its properties.
			if(Commands.Count>0)
			{
				sb.Append(indent+"\tpublic "+Name+"()\r\n");
				sb.Append(indent+"\t{\r\n");
				foreach(SourceCommand c in Commands)
					c.addToSource(sb, indent+"\t\t");
				sb.Append(indent+"\t}\r\n");
			}
			sb.Append(indent+"}\r\n");
		}
	}
}
