/*
 * Contract for a parser run once through Execute, exposing collected texts afterwards.
 */
using System.Collections.Generic;

namespace SELTARIX.Locale
{
    public interface ISourceParser
    {
        // Returns true on success
        bool Execute();
        SourceTexts Texts { get; }
        List<ParseContext> Designers { get; }
    }
}
