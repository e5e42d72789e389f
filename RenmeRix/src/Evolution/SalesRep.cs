/*
 * Loads one sales representative row from SalesRep by numeric id or by code, or starts a blank
 * row, and maps its columns to typed properties; a static helper returns just the id for a code.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class SalesRep : FieldData
    {
        public SalesRep()
        {
            RawFieldData = NewRawFieldData("SalesRep");
        }

        public SalesRep(int id)
        {
            DataTable dt =
            DatabaseContext.ExecuteCommandDataTable(
            @"SELECT * FROM SalesRep WHERE idSalesRep = '" + id.ToString() +
            @"' "
            );

            // A lookup accepts exactly one matching row; none or several throw.
            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
                return;
            }

            throw new Exception("Unable to find sales rep with id '" + id.ToString() + "'");
        }

        public SalesRep(string code)
        {

            // The code is quoted with single quotes doubled; a null code looks up the empty code.
            DataTable dt =
            DatabaseContext.ExecuteCommandDataTable(
            "SELECT * FROM SalesRep WHERE Code = '" + (code ?? string.Empty).Replace("'", "''") + "' "
            );

            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
                return;
            }

            throw new Exception("Unable to find sales rep with code '" + code + "'");
        }

        public int Id
        {
            get { return GetField<Int32>("idSalesRep"); }
            set { SetField("idSalesRep", value); }
        }

        public string Code
        {
            get { return GetField<String>("Code"); }
            set { SetField("Code", value); }
        }

        /// <summary>
        /// Description reads and writes the Name column.
        /// </summary>
        public string Description
        {
            get { return GetField<String>("Name"); }
            set { SetField("Name", value); }
        }

        public static SalesRep GetByCode(string code)
        {
            return new SalesRep(code);
        }

        /// <summary>
        /// Returns -1 instead of throwing when no representative has this code, because IsNull
        /// turns the empty scalar subquery into -1. If several rows share the code, SQL Server
        /// rejects the subquery with an error.
        /// </summary>
        public static int FastFindIdByCode(string code)
        {
            return
                DatabaseContext.ExecuteCommand<int>(
                    @"SELECT IsNull((SELECT idSalesRep 
                                          FROM SalesRep 
                                          WHERE Code = '" + (code ?? string.Empty).Replace("'", "''") + @"'), -1) "
                );
        }
    }
}
