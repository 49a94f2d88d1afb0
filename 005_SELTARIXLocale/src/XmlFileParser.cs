/*
 * Collects translatable attribute values from an XML file. Execute clears Texts, loads the
 * document from Filename and lets parseXml walk every element recursively. On elements whose name
 * is in Nodes, or on all elements when AllNodes is set, each non-empty attribute listed in
 * Attributes becomes a SourceText. AttributeIds maps a lower-cased attribute name to a prefix for
 * that text's id. Nodes, Attributes and AttributeIds start empty and must be filled before
 * Execute, or nothing is found.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

namespace SELTARIX.Locale
{
    public class XmlFileParser : ISourceParser
    {
        #region Properties

        public string Filename { get; protected set; }
        /// <summary>
        /// When true, the Nodes filter is bypassed, but the Attributes filter still applies.
        /// </summary>
        public bool AllNodes { get; set; } = false;

        public SourceTexts Texts { get; protected set; } = null;

        public System.Collections.Generic.IList<string> Nodes { get; protected set; } = null;
        public System.Collections.Generic.IList<string> Attributes { get; protected set; } = null;
        /// <summary>
        /// Lookups use the lower-cased attribute name, so keys must be lower case to match.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> AttributeIds { get; protected set; } = null;

        #endregion

        #region Constructor

        public XmlFileParser(string filename)
        {
            Filename = filename;
            Texts = new SourceTexts();
            Nodes = new List<string>();
            Attributes = new List<string>();
            AttributeIds = new Dictionary<string, string>();
        }

        #endregion

        #region Methods

        public virtual bool parseXml(XmlElement xmlElement)
        {

            // Element names are matched case-sensitively against Nodes.
            if (Nodes.Contains(xmlElement.Name) || AllNodes)
            {
                for (int i = 0; i < xmlElement.Attributes.Count; i++)
                {
                    // The first test uses the lower-cased name and the else branch uses the name
                    // as written. An entry "title" therefore matches the attribute "Title" through
                    // the first test, while an entry "Title" matches only through the second.
                    if (Attributes.Contains(xmlElement.Attributes[i].Name.ToLower()) &&
                        !string.IsNullOrEmpty(xmlElement.Attributes[i].Value))
                    {
                        if (AttributeIds.ContainsKey(xmlElement.Attributes[i].Name.ToLower()))
                        {
                            // The id is the prefix, a dot, and the lower-cased value: prefix "lbl"
                            // with value "Save" gives "lbl.save", while Original keeps "Save".
                            foundText(AttributeIds[xmlElement.Attributes[i].Name.ToLower()] + "." + xmlElement.Attributes[i].Value.ToLower(), xmlElement.Attributes[i].Value, null);
                        }
                        else
                        {
                            // With no prefix registered, the text gets a null id.
                            foundText(null, xmlElement.Attributes[i].Value, null);
                        }
                    }
                    else if (Attributes.Contains(xmlElement.Attributes[i].Name) &&
                        !string.IsNullOrEmpty(xmlElement.Attributes[i].Value))
                    {
                        if (AttributeIds.ContainsKey(xmlElement.Attributes[i].Name.ToLower()))
                        {
                            foundText(AttributeIds[xmlElement.Attributes[i].Name.ToLower()] + "." + xmlElement.Attributes[i].Value.ToLower(), xmlElement.Attributes[i].Value, null);
                        }
                        else
                        {
                            foundText(null, xmlElement.Attributes[i].Value, null);
                        }
                    }
                }
            }
            // Children are visited whether or not this element matched, so matching elements are
            // found at any depth. Text, comment and other non-element nodes are skipped.
            foreach (var element in xmlElement.ChildNodes)
            {
                if (element is XmlElement)
                {
                    parseXml(element as XmlElement);
                }
            }
            // Always true; an element that matches nothing still counts as success.
            return true;
        }

        virtual protected SourceText foundText(string id, string text, string comment)
        {
            var found = new SourceText();
            found.Id = id;
            found.Original = text;
            found.Comment = comment;
            // XML gives no parse context, so Context stays null.
            found.Context = null;
            Texts.Add(found);
            return found;
        }

        virtual protected bool parseFile(string filename)
        {
            XmlDocument doc = new XmlDocument();
            var result = false;
            // Loads the Filename property. A missing file or malformed XML makes Load throw, and
            // the exception passes out of Execute.
            doc.Load(Filename);
            // A document without a root element yields false.
            if (doc.DocumentElement != null)
            {
                result = parseXml(doc.DocumentElement);
            }
            return result;
        }
        #endregion

        #region ISourceParser

        public virtual bool Execute()
        {
            // Clearing first keeps repeated Execute calls from accumulating texts from earlier
            // runs.
            Texts.Clear();
            return parseFile(Filename);
        }

        /// <summary>
        /// XML parsing produces no designer contexts, so this is always null.
        /// </summary>
        public List<ParseContext> Designers
        {
            get
            {
                return null;
            }
        }
        #endregion
    }
}
