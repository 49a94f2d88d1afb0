/*
 * Defines a named list type for collected texts and the record kept for each text: its id,
 * original string, comment, member, suffix, optional flag, the ParseContext it was found in, and a
 * free-form Tag.
 */
using System.Collections.Generic;

namespace SELTARIX.Locale
{
    public class SourceTexts : List<SourceText>
    {
        public SourceTexts()
        {
        }
    }
    public class SourceText
    {
        protected string id= "";
        protected string original = "";
        protected string comment = "";
        protected string member = "";
        protected bool optional;
        protected string suffix = "";
        /// <summary>
        /// Holds a reference rather than a snapshot, so later changes to that ParseContext show
        /// through here.
        /// </summary>
        protected ParseContext context;
        public bool Optional { get => optional; set => optional = value; }
        public string Suffix { get => suffix; set => suffix = value; }
        public string Id { get => id; set => id = value; }
        public string Comment { get => comment; set => comment = value; }
        public string Original { get => original; set => original = value; }
        public string Member { get => member; set => member = value; }
        public ParseContext Context { get => context; set => context = value; }
        
        public object  Tag { get; set; }
    }
}
