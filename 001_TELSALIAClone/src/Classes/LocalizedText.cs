/*
 * Pairs a text value with an ISO code string; the two-argument constructor sets both at once.
 */
namespace TELSALIA.Clone.Classes
{
    public class LocalizedText
    {
        public LocalizedText()
        {
        }

        public LocalizedText(string iso, string value)
        {
            ISO = iso;
            Value = value;
        }
        public string ISO { get; set; }
        public string Value { get; set; }
    }
}
