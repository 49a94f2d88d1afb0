/*
 * Builds a name/value collection from a source collection. Plain entries are copied as they are,
 * and the entry whose key matches cryptedKey is swapped for the query-string pairs in its
 * decrypted value.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace SELTARIX.Library
{
    public class CryptedNameValueCollection:NameValueCollection
    {
        protected string key = "";
        public CryptedNameValueCollection(NameValueCollection content,string cryptedKey,string password)
        {
            foreach(string k in content.AllKeys)
            {
                // The key match ignores case, so any spelling of cryptedKey is expanded instead of
                // copied.
                if (String.Compare(k, cryptedKey, true) != 0)
                {
                    this.Add(k, content[k]);
                }else
                {                                       
                    // The decrypted text is parsed as a query string, so "a=1&b=2" yields the
                    // entries a and b.
                    NameValueCollection c = HttpUtility.ParseQueryString(Encryption.DecryptMessage(content[cryptedKey], password));
                    foreach (string a in c.AllKeys)
                    {
                        // Add appends, so a key that also appears as a plain entry keeps both
                        // values.
                        this.Add(a, c[a]);
                    }
                   
                }
            }
        }

    }
}
