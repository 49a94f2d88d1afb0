using System.Collections.Generic;

namespace SELTARIX.Library.Markup
{
	// marker class
	public abstract class List : Element
	{
	}
}
