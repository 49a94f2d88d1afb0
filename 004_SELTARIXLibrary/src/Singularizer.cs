using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SELTARIX.Library
{
    /// <summary>
    /// Singularizes a word.
    /// </summary>
    public abstract class Singularizer
    {
        /// <summary>
        /// Create a singularizer for the given culture.
        /// </summary>
        /// <param name="culture">The culture to create a singularizer for.</param>
        /// <returns>Returns a singularizer or null if no singularizer exists for the culture.</returns>
        public static Singularizer CreateForCulture(CultureInfo culture)
        {
            // The names are compared case-insensitively. Only these three cultures get a
            // singularizer; neutral "de" and every other German culture get null.
            if (string.Compare(culture.Name, "de-DE", true) == 0 || string.Compare(culture.Name, "de-CH", true) == 0 || string.Compare(culture.Name, "de-AT", true) == 0)
                return new SingularizerDeDe();
            return null;
        }
        /// <summary>
        /// Singularizes a list of words.
        /// </summary>
        public static string[] SingularizeAll(CultureInfo culture, string[] words)
        {
            // A null culture fails here when Name is read.
            var sing = Singularizer.CreateForCulture(culture);
            // With no singularizer, the caller's own array is returned as it is. Otherwise the
            // result is a new array in the same order.
            if (sing == null)
                return words;

            var results = new List<string>();
            foreach (var word in words)
                results.Add(sing.Singularize(word));
            return results.ToArray();
        }

        /// <summary>
        /// Singularize the given word.
        /// </summary>
        /// <param name="word">Word to singularize.</param>
        public abstract string Singularize(string word);

        /// <summary>
        /// Determine if the given word is plural or singular.
        /// </summary>
        /// <param name="word">Word to test.</param>
        public abstract bool IsPlural(string word);
    }
}
