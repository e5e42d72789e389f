using System;

namespace RenmeRix
{
    /// <summary>
    /// Use library to perform math related operations
    /// </summary>
    public class Maths
    {
        /// <summary>
        /// Check if input number is Int or Double
        /// </summary>
        public static bool IsNumeric(object input)
        {
            return IsInt(input) || IsDouble(input);
        }

        /// <summary>
        /// Check if input number is Int
        /// </summary>
        public static bool IsInt(object input)
        {
            try
            {
                if (input.ToString().Trim() == string.Empty)
                    return false;

                int.Parse(input.ToString());

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check if input number is Double
        /// </summary>
        public static bool IsDouble(object input)
        {
            try
            {
                double.Parse(input.ToString());

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
