/*
 * Abstract base for a value written into generated source as a call argument, with an optional
 * name.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace SELTARIX.Locale
{
	public abstract class SourceCallParameter:SourceBase
	{
		public string Name
		{
			get;set;
		}

		public SourceCallParameter(string name)
		{
			Name=name;
		}

		/// <summary>
		/// Subclasses append their text to sb, and the parameter argument may be null.
		/// </summary>
		public abstract void addToSource(SourceParameter parameter, System.Text.StringBuilder sb);
	}

}
