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
            // Dashes become slashes so one pattern pair covers both separators.
            string formattedValue = value.Replace("-", "/");
            // Regex is unanchored, so a 4-digit year also contains a dd/dd/dddd-shaped run; the
            // day-first check must stay first, and extra text still makes ParseExact throw.
            if (System.Text.RegularExpressions.Regex.IsMatch(formattedValue, @"\d\d\/\d\d\/\d\d\d\d"))
            {
                return System.DateTime.ParseExact(formattedValue, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(formattedValue, @"\d\d\d\d\/\d\d\/\d\d"))
            {
                return System.DateTime.ParseExact(formattedValue, "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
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
