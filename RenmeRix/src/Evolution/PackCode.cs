/*
 * Loads one inventory pack row from the PckTbl table by code or by id, or starts a blank row, and
 * exposes its columns as typed properties through the FieldData field accessors.
 */
using System;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace RenmeRix.Evolution
{
    public class PackCode : FieldData
    {
        public int Id
        {
            get { return GetField<int>("idPckTbl"); }
            set { SetField("idPckTbl", value); }
        }
        public string Code
        {
            get { return GetField<string>("Code"); }
            set { SetField("Code", value); }
        }
        public string Description
        {
            get { return GetField<string>("Description"); }
            set { SetField("Description", value); }
        }
        public double PackSize
        {
            get { return GetField<double>("PackSize"); }
            set { SetField("PackSize", value); }
        }
        public PackCode(string code)
        {
            // The code is placed in a quoted SQL literal with each single quote doubled, so
            // O'Brien becomes 'O''Brien'; a null code searches for the empty code.
            DataTable dt =
            DatabaseContext.ExecuteCommandDataTable(
            @"SELECT *
                        FROM PckTbl
                        WHERE Code = '" + (code ?? string.Empty).Replace("'", "''") +
            @"' "
            );

            // Exactly one row must match; no row and duplicate codes both fall through to the
            // exception.
            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
                return;
            }

            throw new Exception("Unable to find inventory pack with code = '" + code + "'");
        }

        public PackCode()
        {
            RawFieldData = NewRawFieldData("PckTbl");
        }

        public PackCode(int id)
        {
            // The numeric id is also written inside quotes, so it is compared as a literal against
            // idPckTbl.
            DataTable dt =
            DatabaseContext.ExecuteCommandDataTable(
            @"SELECT *
                        FROM PckTbl
                        WHERE idPckTbl = '" + id.ToString() +
            @"' "
            );

            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
                return;
            }

            throw new Exception("Unable to find inventory pack with Id = '" + id.ToString() + "'");
        }

        public static PackCode GetByCode(string code)
        {
            return new PackCode(code);
        }

    }
}
