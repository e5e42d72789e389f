/*
 * System defaults: the currency precision, and the fixed-asset auto-numbering settings read from
 * the company's _btblFADefaults row (bAutoNumber, iAutoNumberAlphaLength, bAutoNumberUpperCase,
 * iAutoNumberLength); with no row, auto-numbering is off.
 */
using System;

namespace RenmeRix.Evolution
{
    public static class Defaults
    {
        /// <summary>Decimal places of currency amounts</summary>
        public const int CURRENCY_PRECISION = 2;

        public static class FixedAsset
        {
            public static class AutoNumber
            {
                public static bool Enabled => Read<bool>("bAutoNumber");
                /// <summary>Letters of the description that start a generated asset code</summary>
                public static int AlphaLength => Read<int>("iAutoNumberAlphaLength");
                public static bool UpperCase => Read<bool>("bAutoNumberUpperCase");
                /// <summary>Total length of a generated asset code</summary>
                public static int Length => Read<int>("iAutoNumberLength");

                private static T Read<T>(string column)
                {
                    object value = DatabaseContext.ExecuteCommandScalar("SELECT TOP 1 " + column + " FROM _btblFADefaults");
                    return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
                }
            }
        }
    }
}
