/*
 * Deserialisation targets for a currency rate response. CurrencyAPIResult carries info,
 * description, a numeric timestamp and a Rate object whose properties are named by currency code.
 * Each rate is kept as a string, so callers must parse it before doing any arithmetic.
 */
using System;

namespace BralaVex.Model
{
    public class Rate
    {

      /// <summary>
      /// String and string are the same System.String type, so the mixed spelling across these
      /// properties changes nothing.
      /// </summary>
      public String USD{get;set;}
        public String ZAR { get; set; }
        public String NPR { get; set; }
        public String CNY { get; set; }
        public String CHF { get; set; }
        public string THB { get; set; }
        public string PKR { get; set; }
        public String KES { get; set; }
        public String EGP { get; set; }
        public String BDT { get; set; }
        public String LAK { get; set; }
        public String SAR { get; set; }
        public String IDR { get; set; }
        public String KHR { get; set; }
        public String SGD { get; set; }
        public String LKR { get; set; }
        public String NZD { get; set; }
        public String JPY { get; set; }
        public String CZK { get; set; }
        public String VND { get; set; }
        public String PHP { get; set; }
        public String KRW { get; set; }
        public string HKD { get; set; }
        public String BRL { get; set; }
        public String MYR { get; set; }
        public String RSD { get; set; }
        public String CAD { get; set; }
        public String GBP { get; set; }
        public String SEK { get; set; }
        public String NOK { get; set; }
        public String ILS { get; set; }
        public String DKK { get; set; }
        public String AUD { get; set; }
        public String RUB { get; set; }
        public string KWD { get; set; }
        public String INR { get; set; }
        public String BND { get; set; }
        public String EUR { get; set; }
}
public class CurrencyAPIResult
    {
        public string info { get; set; }
        public string description { get; set; }
        public double timestamp { get; set; }
        public Rate rates { get; set; }

    }
}
