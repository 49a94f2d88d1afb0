/*
 * Static helpers: one reads a named public property by reflection and returns its text, or empty
 * when the value is null; the other maps a language ID to a column suffix.
 */
namespace SELTARIX.Library
{
    public static class Database
    {
        public static string GetReflectedPropertyValue(this object subject, string field)
        {
           // GetProperty returns null for an unknown name, so such a field fails here instead of
           // yielding empty.
           object o =  subject.GetType().GetProperty(field).GetValue(subject, null);
            if (o == null)
                return "";

            return o.ToString();
        }

        public static string LanguageColumnSuffix(long languageID)
        {
            switch (languageID)
            {
                // Only German maps to the German suffix. Every other ID falls back to English.
                case Constants.LanguageGerman:
                    return "DE";
                case Constants.LanguageEnglisch:
                    return "EN";
                default:
                    return "EN";
            }
        }
    }
}
