/*
 * A list of currencies with linear lookups by name or ID, each returning the first match or null.
 */
using System.Collections.Generic;

namespace SELTARIX.Library
{
    public class Currencys : List<Currency>
    {
        public Currency FindCurrencyByName(string name)
        {
            foreach (Currency c in this)
            {
                // The comparison is ordinal and case-sensitive, so "eur" does not find "EUR".
                if (c.Name == name)
                    return c;
            }
            return null;
        }

        public Currency FindCurrencyByID(long ID)
        {
            foreach(Currency c in this)
            {
                if (c.ID == ID)
                    return c;
            }
            return null;
        }

    }
}
