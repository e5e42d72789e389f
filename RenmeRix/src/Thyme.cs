/*
 * ThymeBool: a shared "export running" flag that tells its listeners on every set.
 * ThymeDate: checks of time texts.
 */
using System;
using System.Text.RegularExpressions;

namespace RenmeRix
{
    public static class ThymeBool
    {
        private static bool blnExportRunning;

        public static event Action<bool> ValueChanged;

        /// <summary>Raises ValueChanged on every set, even when the value is unchanged.</summary>
        public static bool BlnExportRunning
        {
            get => blnExportRunning;
            set
            {
                blnExportRunning = value;
                ValueChanged?.Invoke(value);
            }
        }
    }

    public static class ThymeDate
    {
        /// <summary>True only for a 24-hour, zero-padded "HH:mm" such as "07:05" or "23:59".</summary>
        public static bool IsValidHHmmFormat(string time)
            => time != null && Regex.IsMatch(time, @"^([01][0-9]|2[0-3]):[0-5][0-9]$");
    }
}
