/*
 * Numeric helpers for money and tax. Round corrects binary error just below a midpoint before
 * calling Math.Round, and ExchangeRateRound and CurrencyRound build on it. ToCurrency divides by a
 * rounded exchange rate, and the tax helpers take a percentage rate.
 */
using System;
using System.Data.SqlClient;
using RenmeRix.Evolution;
using System.Windows.Forms;

namespace RenmeRix.Evolution
{
    public static class Utils
    {
        /// <summary>	
        /// Rounds the <paramref name="value"/> to the specified number of digits, and rounds midpoint values as specified.
        /// </summary>	
        ///	<param name="value">The double to round.</param>
        /// <param name="precision">The number of significant decimal places (precision) in the return value.</param>
        /// <param name="mode">
        /// Specification for how to round value if it is midway between two other numbers.
        /// </param>
        /// <remarks>
        /// Since <strong>.NET</strong> has no native control over arithmatic rounding,     
        /// this method extends the default capability of Math.Round().
        /// </remarks>
        internal static double Round(double value, int precision, MidpointRounding mode)
        {            
            // Scales to one digit past precision and keeps the integer part, so only that extra
            // digit is tested. Example: 2.675 at precision 2 gives 2675, which ends in 5, so 2.676
            // is rounded to 2.68. Math.Round alone gives 2.67 there, because 2.675 is stored
            // slightly below. A negative midpoint is pushed away from zero: -2.675 gives -2.676.
            double midpoint = Math.Ceiling(Math.Truncate(Math.Round(value * Math.Pow(10, (precision + 1)), precision)));
            if (midpoint % 5 == 0 && midpoint % 10 != 0)
                return Math.Round((midpoint + Math.Sign(midpoint)) / Math.Pow(10, (precision + 1)) , precision, mode);
            else
                return Math.Round(value, precision, mode);            
        }

        /// <summary>
        /// Valid the ranges of <paramref name="value"/> is valid given.
        /// </summary>	
        ///	<param name="value">Value to test if within a specified range.</param>	
        ///	<param name="minValue">Minimum value for range check.</param>	
        ///	<param name="maxValue">Maximum value for range check.</param>	
        ///	<param name="valueDescription">Name of value that is used in the exception if outside of the valid range.</param>	
        ///	<exception cref="System.Exception">System.Exception</exception>
        internal static void TestRange(double value, double minValue, double maxValue, string valueDescription)
        {
            // Both bounds are inclusive.
            if (value < minValue || value > maxValue)
                throw new Exception(string.Format("'{0}' is outside the acceptable range for {1}, which accepts values: {2} - {3}.", value, valueDescription, minValue, maxValue));
        }

        internal static double CalcTaxFromExcl(double amount, double ratePercent)
        {
            // ratePercent is a percentage: 200 at 15 gives 30.
            return (amount * ratePercent) / 100;
        }
        internal static double CalcTaxFromIncl(double amount, double ratePercent)
        {
            // Takes the tax out of a tax-inclusive amount: 115 at 15 gives 115 - 100 = 15. A rate
            // of exactly -100, which would divide by zero, returns the whole amount.
            return (ratePercent != -100) ? amount - (amount / (1 + (ratePercent / 100))) : amount;
        }
        internal static double ToCurrency(double value, double exchangeRate)
        {            
            // A zero rate means no conversion and avoids dividing by zero. Otherwise the rate is
            // rounded to six places before dividing.
            if (exchangeRate == 0)            
                return value;
            else
                return value / ExchangeRateRound(exchangeRate);
        }
        internal static double ExchangeRateRound(double value)
        {
            return Round(value, 6, MidpointRounding.AwayFromZero);
        }
        internal static double CurrencyRound(double value)
        {
            return Round(value, Defaults.CURRENCY_PRECISION, MidpointRounding.AwayFromZero);            
        }
    }
}
