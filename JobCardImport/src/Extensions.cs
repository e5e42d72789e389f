namespace JobCardImport
{
    public static class Extensions
    {
        /// <summary>
        /// Fallback column is read with no fallback of its own, so the recursion goes at most one
        /// level deep; a blank fallback throws.
        /// </summary>
        public static System.DateTime GetDate(this System.Data.DataRow dr, string columnName, string columnNameIfBlankOrNull = null)
        {
            string value = dr[columnName].ToString();
            // Dashes become slashes so one pattern pair covers both separators. Surrounding spaces
            // are dropped.
            string formattedValue = value.Trim().Replace("-", "/");
            // Each pattern is anchored at the start and lets the date be followed only by a space
            // (a time part, e.g. "01/03/2026 10:30:00"); other extra text still makes ParseExact
            // throw.
            if (System.Text.RegularExpressions.Regex.IsMatch(formattedValue, @"^\d\d\/\d\d\/\d\d\d\d( |$)"))
            {
                return System.DateTime.ParseExact(formattedValue, new[] { "dd/MM/yyyy", "dd/MM/yyyy H:mm", "dd/MM/yyyy H:mm:ss.FFFFFFF" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(formattedValue, @"^\d\d\d\d\/\d\d\/\d\d( |$)"))
            {
                return System.DateTime.ParseExact(formattedValue, new[] { "yyyy/MM/dd", "yyyy/MM/dd H:mm", "yyyy/MM/dd H:mm:ss.FFFFFFF" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
            }
            else if (columnNameIfBlankOrNull == null)
            {
                throw new System.Exception("[" + value + "] supplied for column [" + columnName + "] is not a valid date time format of yyyy/MM/dd or dd/MM/yyyy");
            }
            else
            if (dr[columnName].ToString().Trim() == "")
            {
                RenmeRix.Log.Write("Using [" + columnNameIfBlankOrNull + "] for column [" + columnName + "] since [" + columnName + "] is not supplied", "GetDate", "");
                return GetDate(dr, columnNameIfBlankOrNull);
            }
            else
                throw new System.Exception("[" + value + "] supplied for column [" + columnName + "] is not a valid date time format of yyyy/MM/dd or dd/MM/yyyy");
        }
    }
}
