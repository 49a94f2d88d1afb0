/*
 * Returns the first pack whose culture name matches the given name ignoring case, skipping packs
 * without a culture, or null.
 */
using System.Collections.Generic;

namespace SELTARIX.Locale
{
	public class LangPacks : List<LangPack>
	{
		public LangPack FindCulture(string culture)
		{
            foreach (LangPack langPack in this)
			{
				if (langPack.CultureInfo != null && string.Compare(culture, langPack.CultureInfo.Name, true) == 0)
				{
					return langPack;
				}
			}
			return null;
		}
	}
}
