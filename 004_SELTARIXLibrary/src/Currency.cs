/*
 * Holds a currency's name, conversion factor and numeric ID, and creates Amount values bound to
 * that currency.
 */
using System;

namespace SELTARIX.Library
{
    [Serializable]
    public class Currency
    {
        protected string name="";
        protected double factor=1.0;
        /// <summary>
        /// -1 marks a currency without an ID, and only the three-argument constructor sets one.
        /// </summary>
        protected long id = -1;

        public Currency(string name, double factor, long id)
        {
            this.name = name;
            this.factor = factor;
            this.id = id;
        }
        public Currency(string name, double factor)
        {
            this.name = name;
            this.factor = factor;
        }
        public Currency(string name)
        {
            this.name = name;
            factor = 1;
        }

        /// <summary>
        /// Leaves the field defaults in place: an empty name, factor 1.0 and ID -1.
        /// </summary>
        public Currency()
        {

        }

        public string Name
        {
            set { name = value; }
            get { return name; }
        }

        public double Factor
        {
            set { factor = value; }
            get { return factor; }
        }

        public long ID
        {
            get { return id; }
            set { id = value; }
        }
       
        public override string ToString()
        {
            return name;
        }


        /// <summary>
        /// Each read builds a new instance with factor 1 and ID -1, so two reads give distinct
        /// objects.
        /// </summary>
        public static Currency Euro
        {
            get
            {
                return new Currency("EUR", 1);
            }
        }

        /// <summary>
        /// Passes the value, this currency and true to the Amount constructor.
        /// </summary>
        public Amount GetAmount(double value)
        {
            return new Amount(value, this, true);
        }
    }
}
