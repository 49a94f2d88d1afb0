using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.XPath;
using System.Linq;
using System.Text.RegularExpressions;
namespace SELTARIX.Library
{
    /// <remarks>
    /// Handles the German language specific singularization.
    ///
    /// For more info about the German language grammar: http://german.about.com/library/grammatik/blgrammah.htm
    /// </remarks>
    public class SingularizerDeDe : Singularizer
    {
        // There are only few exceptions
        private static readonly IList<string> Unpluralizables = new List<string>()
        {
            "equipment"
        };

        // Each entry consists of a RegEx string pattern that a word needs to match to get singularized
        // as well as the string that is will be substituted with.
        // Note: Several Dictionary entries overlap, this is because not all the rules they represent
        // are strict enough to be matched up on their own.
        private static readonly IDictionary<string, string> Singularizations = new Dictionary<string, string>()
        {
            { "(.*)äpfel$", "$1apfel" },    // Apfel --> Äpfel
            { "(.*)sen$", "$1se"},
            { "(.*)nen$", "$1ne"},
            { "(.*)dren$", "$1dron"},
            { "(.*)ten$", "$1te"},
            { "(.*)chen$", "$1chen"},
            { "(.*)eln$", "$1el"},          // Ziegel --> Ziegeln
            { "(.*)ien$", "$1ie"},
            { "(.*)men$", "$1me"},
            { "(.*)en$", "$1e"},            // Raupe --> Raupen
            { "(.*)den$", "$1de"},
            { "(.*)sse$", "$1s"},
            { "(.*)äucher$", "$1auch"},
            { "(.*)ken$", "$1ke"},
            { "(.*)ern$", "$1er"},
            { "(.*)äume$", "$1aum"},
            { "(.*)äser$", "$1as"},
        };

        /// <summary>
        /// Converts a word into its (german) singular form.
        /// </summary>
        /// <param name="word">The word to singularize.</param>
        /// <returns>The singular form of the word.</returns>
        public override string Singularize(string word)
        {
            // Only process words that exceed a minimum length
            if (word.Length <= 4)
            {
                return word;
            }

            // Ignore unpluralizable words
            if (Unpluralizables.Contains(word.ToLowerInvariant()))
            {
                return word;
            }

            // Go through the list and singularize!
            foreach (var pair in Singularizations)
            {
                if (Regex.IsMatch(word, pair.Key))
                {
                    // Replace applies to the whole word because each pattern starts with a greedy
                    // capture and ends at the string end.
                    return Regex.Replace(word, pair.Key, pair.Value);
                }
            }

            // Could not singularize word
            return word;
        }

        /// <summary>
        /// Unlike Singularize, there is no length check here, and a word whose rule maps to itself,
        /// such as one ending in "chen", still counts as plural.
        /// </summary>
        public override bool IsPlural(string word)
        {
            // See list of unpluralizables
            if (Unpluralizables.Contains(word.ToLowerInvariant()))
            {
                // Words in the exception list report true here even though Singularize leaves them
                // unchanged.
                return true;
            }

            // Try to singularize. If we succeed we must have been plural!
            foreach (var pair in Singularizations)
            {
                if (Regex.IsMatch(word, pair.Key))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
