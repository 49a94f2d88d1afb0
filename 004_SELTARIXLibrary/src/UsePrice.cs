/*
 * Holds a current price and an optional old price, with flags telling whether each should read as
 * a starting price, and formats both for display.
 */
namespace SELTARIX.Library
{
    public class UsePrice
    {
        public Amount Price { get; set; }

        public Amount PriceOld { get; set; }

        internal int PriceCount { get; set; }
        public int? CountKeyOldPrices { get; set; }
        public int? CountKeyPrices { get; set; }

        public bool From { get { return FromPrice; } }
        /// <summary>
        /// A null CountKeyPrices compares as false, so only a PriceCount above 1 or a key count
        /// above 1 marks a starting price.
        /// </summary>
        public bool FromPrice { get { return PriceCount > 1 || CountKeyPrices > 1; } }
        public bool FromOldPrice { get { return PriceCount > 1 || CountKeyOldPrices > 1; } }

        public string Info { get; set; }

        public UsePrice() { }

        /// <summary>
        /// Sets the old-price key count but not CountKeyPrices. PriceOld stays null when oldPrice
        /// has no value.
        /// </summary>
        public UsePrice(Currency currency, int priceCount, double price, double? oldPrice, int? priceOldCount)
        {
            this.PriceCount = priceCount;
            this.CountKeyOldPrices = priceOldCount;
            this.Price = new Amount(price, currency, true);
            if (oldPrice.HasValue)
                this.PriceOld = new Amount(oldPrice.Value, currency, true);
        }

        public string PriceToString(bool useFrom = true)
        {
            // Prefixes "ab " only when useFrom is set and FromPrice holds. A missing Price yields
            // "n.V.".
            return Price != null ? string.Format((useFrom && FromPrice) ? "ab {0}" : "{0}", Price.ToString()) : "n.V.";
        }
        public string PriceOldToString(bool useFrom = false)
        {
            return PriceOld != null ? string.Format((useFrom && FromOldPrice) ? "ab {0}" : "{0}", PriceOld.ToString()) : "n.V.";
        }
    }
}
