/*
 * Represents a money value with an optional currency, supporting arithmetic, comparison, tax math,
 * formatting and parsing. A currency's Factor converts between the stored value and a euro-based
 * value: reading EuroValue divides by it and setting EuroValue multiplies by it, and with no
 * currency the two are equal. Operators that combine two amounts work through EuroValue, so the
 * operands may use different currencies. Scaling by a number changes Value directly.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Xml.Serialization;

namespace SELTARIX.Library
{	
	/// <summary>
	/// Objekt-Wrapper für Amounts.
	/// </summary>
	[Serializable]
    public class Amount
    {
		/// <summary>
		/// Null means a plain number: EuroValue then equals value and the ToString overloads print
		/// no currency.
		/// </summary>
		protected Currency currency;
		protected double value;
        /// <summary>
        /// Amounts made by the operators, by NewAmount or by the Amount-copying constructors start
        /// with true.
        /// </summary>
        protected bool showCurrency = true;

		public Amount()
		{
		}

		public Amount(double value)
		{
			this.value = value;
		}

        public Amount(double value, Currency currency, bool showCurrency = true)
        {
            this.currency = currency;
            this.value = value;
            this.showCurrency = showCurrency;
        }

        /// <summary>
        /// Copies currency and value only, so showCurrency keeps its default of true.
        /// </summary>
        public Amount(Amount amount)
        {
            currency = amount.currency;
            value = amount.value;
        }

        /// <summary>
        /// Keeps the euro worth in the new currency. The currency must be set first because the
        /// EuroValue setter multiplies by its Factor: an amount with EuroValue 10 becomes value 20
        /// under Factor 2.
        /// </summary>
        public Amount(Amount amount, Currency currency)
        {
            this.currency = currency;
            EuroValue = amount.EuroValue;            
        }

        public Currency Currency
		{
			get
			{
				return currency;
			}
			set
			{
				currency = value;
			}
		}

		public double Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
			}
		}

		public double RoundedValue
		{
			get
			{
				// AwayFromZero rounds exact halves away from zero: 0.125 gives 0.13 and -0.125
				// gives -0.13, where the default banker's rounding would give 0.12.
				return Math.Round(Value, 2, MidpointRounding.AwayFromZero);
			}
		}

		public double EuroValue
		{
			get
			{
                if(currency == null)
                {
                    return value;
                }
				// For example, value 20 with Factor 2 gives 10.
				return value / currency.Factor;
			}
			set
			{
                if(currency == null)
                {
                    this.value = value;
                    return;
                }
				this.value = value * currency.Factor;
			}
		}

		/// <summary>
		/// The new amount starts at 0 and then receives this amount's EuroValue, so its Value
		/// becomes that EuroValue times the new Factor.
		/// </summary>
		public Amount NewAmount(Currency newCurrency)
		{
			return new Amount(0, newCurrency, true)
			{
				EuroValue = EuroValue
			};
		}

		public static Amount operator + (Amount amount1, Amount amount2)
		{
            // A null operand returns the other operand itself, not a copy, and two nulls give
            // null.
            if (amount1 == null || amount2 == null)
            {             
                return amount1 == null ? amount2 : amount1;
            }
            // The result takes the right operand's currency, and the value passed here is
            // overwritten by the EuroValue setter. For example, EuroValue 10 plus EuroValue 5, in
            // a currency with Factor 2, yields value 30.
            return new Amount(amount1.value, amount2.currency, true)
            {
                EuroValue = amount1.EuroValue + amount2.EuroValue
            };
		}

        /// <summary>
        /// Scales Value directly, so the currency is unchanged and no euro conversion takes place.
        /// </summary>
        public static Amount operator* (Amount amount, double f)
        {
            return new Amount(amount)
            {
                Value = amount.Value * f
            };
        }

        public static Amount operator /(Amount amount, double f)
        {
            return new Amount(amount)
            {
                Value = amount.Value / f
            };
        }

        /// <summary>
        /// Like +, the result uses amount2's currency, and both operands must be non-null.
        /// </summary>
        public static Amount operator -(Amount amount1, Amount amount2)
		{
			return new Amount(amount1.value, amount2.currency, true)
			{
				EuroValue = amount1.EuroValue - amount2.EuroValue
			};
		}

		/// <summary>
		/// Comparisons use EuroValue, so amounts in different currencies compare by euro worth.
		/// Both operands must be non-null.
		/// </summary>
		public static Boolean operator >(Amount amount1, Amount amount2)
		{
			return amount1.EuroValue > amount2.EuroValue;
		}

		public static Boolean operator >=(Amount amount1, Amount amount2)
		{
			return amount1.EuroValue >= amount2.EuroValue;
		}

		public static Boolean operator <(Amount amount1, Amount amount2)
		{
			return amount1.EuroValue < amount2.EuroValue;
		}

		public static Boolean operator <=(Amount amount1, Amount amount2)
		{
			return amount1.EuroValue <= amount2.EuroValue;
		}

		public Amount Percent(double percent)
		{
			// For example, 200 with percent 19: 200 / 100 = 2, and 2 times 19 = 38.
			return (this / 100.0) * percent;
		}

		public override string ToString()
		{		            
			return ToString(" ");
        }

        /// <summary>
        /// The "£" case puts the symbol first and always uses a single space, ignoring whiteSpace.
        /// If showCurrency is false, it returns the bare number. For other currencies, "EUR" is
        /// shown as "€".
        /// </summary>
        public string ToString(string whiteSpace)
        {
            if (currency == null)
            {
                return string.Format("{0:n}", value);
            }
            if (currency.Name == "£")
            {
                if (!showCurrency)
                {
                    return string.Format("{0:n}", value);
                }
                return currency.Name + " " + string.Format("{0:n}", value);
            }            
            return string.Format("{0:n}", value) + (showCurrency ? whiteSpace + currency.Name.Replace("EUR", "€") : "");
        }

        /// <summary>
        /// Unlike ToString(string), this overload has no "£" special case. decimals builds the
        /// format string: 3 gives "{0:n3}".
        /// </summary>
        public string ToString(int decimals, string whiteSpace=" ")
        {
            if (currency == null)
            {
                return string.Format("{0:n"+decimals+"}", value);
            }
            return string.Format("{0:n" + decimals + "}", value) + (showCurrency ? whiteSpace+currency.Name.Replace("EUR", "€") : "");
        }

        /// <summary>
        /// Requires a non-null currency.
        /// </summary>
        public string ToExtension()
		{	
			return currency.Name.Replace("EUR", "€");
		}

		/// <summary>
		/// A number with a decimal separator ("12,50 €") is looked for first, then a whole one
		/// ("12 €"); the last "," or "." is the decimal separator and earlier ones group
		/// thousands ("1.234,50 €"). The currency text captured by the regex is not used; the
		/// result takes this instance's currency. Returns null when there is no match.
		/// </summary>
		public Amount Parse(string s)
		{
			// The first pattern needs a separator followed by digits. The fallback accepts a whole
			// number whose unit text contains no digits, commas or dots.
			Regex reEuro = new Regex("(\\d[\\d.,]*[,.]\\d+)\\s?(\\D{1,3})");				
			if (!reEuro.IsMatch(s))
				reEuro = new Regex("(\\d+)\\s?([^\\d,.]{1,3})");
			if(reEuro.IsMatch(s))
			{
				string number = reEuro.Match(s).Groups[1].Value;
				// For example, in "1,234.5" the last separator is at index 5, giving "1234" + "."
				// + "5".
				int separator = number.LastIndexOfAny(new[] { ',', '.' });
				if (separator >= 0)
					number = number.Substring(0, separator).Replace(",", "").Replace(".", "") + "." + number.Substring(separator + 1);
				// The text has been normalized to a dot decimal point, so parsing with en-US reads
				// it the same under any current culture.
				return new Amount(Convert.ToDouble(number, new CultureInfo("en-US")), currency, true); ;
			}
			return null;
		}

		public string ToValueString()
		{
			return string.Format("{0:n}", value);
		}

		/// <summary>
		/// For example, 119 with 19 percent included: 119 / 119 = 1, times 100 = 100. When tax is
		/// not included, the copy is returned unchanged.
		/// </summary>
		public Amount WithoutTax(Boolean taxInclueded, double percent)
		{
			Amount r = new Amount(this);
			if(taxInclueded)
			{
				r /= 100.0 + percent;
                r *= 100.0;
            }
			return r;
		}

		/// <summary>
		/// For example, 100 at 19 percent not included: 100 * 119 / 100 = 119.
		/// </summary>
		public Amount WithTax(Boolean taxInclueded, double percent)
		{
			Amount r = new Amount(this);
			if(!taxInclueded)
			{
				r *= 100.0 + percent;
                r /= 100.0;
            }
            return r;
		}		

		/// <summary>
		/// Gives the tax part in both cases: 119 with tax included at 19 percent gives 119 / 119 *
		/// 19 = 19, and 100 without tax gives 100 / 100 * 19 = 19.
		/// </summary>
		public Amount TaxCosts(Boolean taxInclueded, double percent)
		{			
			Amount r = new Amount(this);
			if(taxInclueded)
			{
                r /= 100.0 + percent;
            }
			else
			{
                r /= 100.0;
            }

			r *= percent;
			return r;
		}

		/// <summary>
		/// Ratio of euro worths: 150 over 100 gives 1.5. A zero purchase gives infinity or NaN, as
		/// double division does.
		/// </summary>
		public double Marge(Amount purchase)
		{			
			return this.EuroValue / purchase.EuroValue;
		}
    }
}
