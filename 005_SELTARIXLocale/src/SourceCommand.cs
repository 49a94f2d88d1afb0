/*
 * Abstract base for a single statement that appends itself to a StringBuilder, prefixed by the
 * given indent.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace SELTARIX.Locale
{
	public abstract class SourceCommand
	{
		public abstract void addToSource(System.Text.StringBuilder sb, string indent);
	}

}
