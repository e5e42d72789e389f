/*
 * Wraps one row of _smtblErrorCodes. A new record starts from a blank row with the table's
 * columns, and the other constructors load an existing row by AutoIdx or by cCode. Both lookups
 * throw unless exactly one row matches.
 */
using System;

namespace RenmeRix.Evolution
{
    // Purpose: this is the error code entity class.
    public class ErrorCode : FieldData
    {
        // Link to new error code.
        public ErrorCode()
        {
            RawFieldData = NewRawFieldData("_smtblErrorCodes");
        }

        // Link to existing error code.
        public ErrorCode(int id)
        {
            var dt = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblErrorCodes WHERE AutoIdx = '" + id.ToString() + "' ");

            // No match and duplicate matches both end in the exception below.
            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
            }

            else
                throw new Exception("Unable to find error with id '" + id.ToString() + "'");
        }
        // Link to existing error code based on code.
        public ErrorCode(string code)
        {
            var dt = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblErrorCodes WHERE cCode = '" + EscapeSql(code) + "' ");

            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
            }

            else
                throw new Exception("Unable to find error code '" + code + "'");
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote, so it's becomes it''s inside the quoted literal, and null
            // stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// A blank record's AutoIdx is NULL, so Id reads 0 until a value is set.
        /// </summary>
        public int Id { get => GetField<int>("AutoIdx"); set => SetField("AutoIdx", value); }
        public string Code { get => GetField<string>("cCode"); set => SetField("cCode", value); }
        public string Description { get => GetField<string>("cDescription"); set => SetField("cDescription", value); }
    }
}
