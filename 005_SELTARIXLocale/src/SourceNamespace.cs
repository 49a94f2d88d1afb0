/*
 * Writes a namespace block that holds its classes into a StringBuilder. Callers fill Classes
 * before calling addToSource, and each class is written one tab deeper than the braces.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;

namespace SELTARIX.Locale
{
	public class SourceNamespace:SourceBase
	{
		protected string name="";
		protected List<SourceClass> classes=new List<SourceClass>();

		public List<SourceClass> Classes
		{
			get
			{
				return classes;
			}
		}

		public SourceNamespace(string name)
		{
			this.name=name;
		}

		public string Name
		{ 
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Lines end in CRLF, and a blank line follows every class, including the last. An empty
		/// list yields only the name line and the braces.
		/// </summary>
		public void addToSource(System.Text.StringBuilder sb, string indent)
		{
			sb.Append(indent+"namespace "+name+"\r\n");
			sb.Append(indent+"{\r\n");

			foreach(SourceClass c in classes)
			{
				c.addToSource(sb, indent+"\t");
				sb.Append("\r\n");
			}
			sb.Append(indent+"}\r\n");
		}
	}

}
