/*
 * Installs a global locale manager that reads German language packs, then prints texts through
 * Texts. These are plain lookups, a lookup by key with fallback text, a formatted text, and the
 * Texts.DescriptionAttribute text of an enum member.
 */
using System;
using System.Globalization;
using System.IO;
using SELTARIX.Locale;

namespace LocaleExample
{
    enum Salutation
    {
        [Texts.Description("Company")]
        Company
    }

    class Program
    {
        static void Main()
        {
            // Translate into German from the language packs in Langs/ beside the program.
            var langPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Langs");
            // This must be set before any Texts call below.
            LocaleManager.Global = new LangpackLocaleManager(new CultureInfo("de-DE"), langPath);

            Console.WriteLine(Texts._("Hello, world!"));
            Console.WriteLine(Texts._("LocaleExample.Program.saveButton.Text", "Save"));
            Console.WriteLine(Texts.Format("{0} files copied", 3));
            // GetCustomAttribute gives null when the member lacks the attribute; Company has it.
            var description = (Texts.DescriptionAttribute)Attribute.GetCustomAttribute(
                typeof(Salutation).GetField("Company"), typeof(Texts.DescriptionAttribute));
            Console.WriteLine(description.Description);
            Console.WriteLine(Texts._("Not translated stays as written"));
        }
    }
}
