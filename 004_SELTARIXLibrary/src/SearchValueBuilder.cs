/*
 * Encodes strings into one uppercase search value and decodes it again. Add appends each string,
 * separated by ", ", and prefixes every character with an optional context and language ID;
 * ToString uppercases the result. Parse reads such a value back into ID and text pairs, keeping
 * only characters that follow a run of digits.
 */
using System;
using System.Linq;
using System.Text;

namespace SELTARIX.Library
{
    public class SearchValueBuilder
    {
        protected string version;
        protected StringBuilder sb = new StringBuilder();
        public SearchValueBuilder(string version)
        {
            if (!String.IsNullOrEmpty(version))
            {
                // With a version the buffer is no longer empty, so even the first Add writes ", ":
                // version "2" and Add("ab", null, 7) give "/V2/, 7A7B".
                sb.Append("/v" + version + "/");
            }
            this.version = version;
        }
        public void Add(string s,string context = null)
        {
            Add(s, context, null);
        }
        public void Add(string s, long languageID)
        {
            Add(s, null, languageID);
        }
        public void Add(string s, string context, long? languageID)
        {
            if (String.IsNullOrEmpty(s))
                return;

            if(sb.Length > 0)
            {
                sb.Append(", ");
            }
            string ss = s.Trim();
            // Each character gets its own prefix, so Add("ab", "x", 7) appends "x7ax7b".
            for (int i = 0; i < ss.Length; i++)
            {
                
                char c = ss[i];
                if(!String.IsNullOrEmpty(context))
                {
                    sb.Append(context);
                }
                
                if (languageID != null)
                {
                    sb.Append(languageID.ToString());
                }
                
                sb.Append(c);
            }
        }

        public override string ToString()
        {
            return sb.ToString().ToUpper();
        }

        public static string FromString(string s, string context, long languageID)
        {
            var sb = new SearchValueBuilder(null);
            sb.Add(s, context, languageID);
            return sb.ToString();
        }
        public static string FromString(string s)
        {
            SearchValueBuilder sb = new SearchValueBuilder(null);
            sb.Add(s);
            return sb.ToString();
        }

        public static string FromString(string s, string context)
        {
            SearchValueBuilder sb = new SearchValueBuilder(null);
            sb.Add(s, context);
            return sb.ToString();
        }
        public static string FromString(string s, long languageID)
        {
            var sb = new SearchValueBuilder(null);
            sb.Add(s, languageID);
            return sb.ToString();
        }
        public static KeyItemInfoList Parse(string s)
        {
            // Only versioned values are read, and only the text after the last slash is decoded.
            if (!s.StartsWith("/V")) return null;
            s = s.Split('/').Last().Trim();
            var kiList = new KeyItemInfoList();
            string curId = null;
            ItemInfo ii = null;
            foreach (var c in s)
            {
                if (char.IsNumber(c))
                {
                    curId += c.ToString();
                    continue;
                }

                if (c == ',')
                {
                    // A comma closes the current item without trimming or checking its text.
                    if (ii != null) { kiList.Add(ii); }
                    ii = null;
                    curId = null; continue;
                }

                // Each non-digit character uses up the ID read before it; a character with no ID
                // before it, such as a space or a context letter, is skipped. For ", 7A7B" this
                // yields one item with ID 7 and text "AB".
                if (!string.IsNullOrEmpty(curId))
                {
                    long lid = Convert.ToInt64(curId);
                    // A change of ID closes the current item, which is kept only if its trimmed
                    // text is not empty.
                    if (ii == null || ii.ID != lid)
                    {
                        if (ii != null)
                        {
                            ii.Text = ii.Text.Trim();
                            if (!String.IsNullOrEmpty(ii.Text))
                                kiList.Add(ii);
                        }
                        ii = new ItemInfo() { ID = lid };
                    }
                    ii.Text += c.ToString();
                    curId = null; continue;
                }

              
            }
            if (ii != null)
            {
                ii.Text = ii.Text.Trim();
                if (!String.IsNullOrEmpty(ii.Text))
                    kiList.Add(ii);
            }
            return kiList;
        }
    }
}
