/*
 * Wraps one row of _smtblRequestType as a FieldData record. The parameterless constructor starts a
 * blank row. The int and string constructors load an existing row by AutoIdx or by cCode, and
 * throw unless exactly one row matches. GetById first looks up the code for an id, then loads the
 * row through the code constructor, so it costs two queries.
 */
using System;

namespace RenmeRix.Evolution
{
    // Purpose: this is the request type entity class.
    public class RequestType : FieldData
    {
        // Link to new request type
        public RequestType()
        {
            RawFieldData = NewRawFieldData("_smtblRequestType");
        }

        // Link to existing request type.
        public RequestType(int id)
        {
            // The int id is embedded as a quoted literal; no matching row and several matching
            // rows both end in the exception below.
            var dt = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblRequestType WHERE AutoIdx = '" + id.ToString() + "' ");

            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
            }

            else
                throw new Exception("Unable to find request type with id '" + id.ToString() + "'");
        }

        // Link to existing request type based on code.
        public RequestType(string code)
        {
            var dt = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblRequestType WHERE cCode = '" + EscapeSql(code) + "' ");

            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
            }

            else
                throw new Exception("Unable to find request type code '" + code + "'");
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value stays inside the quoted SQL literal, for
            // example O'Brien becomes O''Brien. Null passes through, and concatenating null gives
            // an empty string, so a null code queries cCode = ''.
            return value == null ? null : value.Replace("'", "''");
        }

        public static RequestType GetById(string id)
        {
            // The second step goes through the code constructor, so if two rows share that code it
            // throws even though the id itself is unique.
            return new RequestType(DatabaseContext.ExecuteCommand<string>("SELECT cCode FROM _smtblRequestType WHERE AutoIdx = '" + EscapeSql(id) + "' "));
        }

        public int Id { get => GetField<int>("AutoIdx"); set => SetField("AutoIdx", value); }

        public string Code { get => GetField<string>("cCode"); set => SetField("cCode", value); }

        public string Description { get => GetField<string>("cDescription"); set => SetField("cDescription", value); }
    }
}
