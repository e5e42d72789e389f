/*
 * Loads one customer row from the Client table by DCLink id or by Account code, or starts a blank
 * row, and maps its columns to typed properties. Sales orders use it to find their account and to
 * copy its name and tax number into blank header fields.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class Customer : FieldData
    {

        public enum Columns
        {
            DcLink,
            Account,
            Name
        }



        public Customer()
        {
            RawFieldData = NewRawFieldData("Client");
        }

        public Customer(int id)
        {
            DataTable dt =
            DatabaseContext.ExecuteCommandDataTable(
            @"SELECT * FROM Client WHERE DCLink = '" + id.ToString() +
            @"' "
            );

            // Exactly one row must match the id; otherwise the constructor throws and no object is
            // built.
            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
                return;
            }

            throw new Exception("Unable to find customer with id '" + id.ToString() + "'");
        }

        public Customer(string code)
        {

            // The account code is matched as a quoted literal with single quotes doubled; null
            // searches for the empty code.
            DataTable dt =
            DatabaseContext.ExecuteCommandDataTable(
            @"SELECT * FROM Client WHERE Account = '" + (code ?? string.Empty).Replace("'", "''") +
            @"' "
            );

            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
                return;
            }

            throw new Exception("Unable to find customer with code '" + code + "'");
        }

        /// <summary>
        /// Id is the DCLink key, the value SalesOrder stores in its AccountID field.
        /// </summary>
        public int Id
        {
            get { return GetField<Int32>("DCLink"); }
            set { SetField("DCLink", value); }
        }

        public string Code
        {
            get { return GetField<string>("Account"); }
            set { SetField("Account", value); }
        }

        /// <summary>
        /// Description maps to the Name column, which a sales order save copies into a blank order
        /// account name.
        /// </summary>
        public string Description
        {
            get { return GetField<string>("Name"); }
            set { SetField("Name", value); }
        }

        public string TaxNumber
        {
            get { return GetField<string>("Tax_Number"); }
            set { SetField("Tax_Number", value); }
        }

        public bool IsForeignCurrencyAccount
        {
            get { return GetField<Boolean>("bForCurAcc"); }
            set { SetField("bForCurAcc", value); }
        }
        public bool IsOnHold
        {
            get { return GetField<Boolean>("On_Hold"); }
            set { SetField("On_Hold", value); }
        }

        public static Customer GetByCode(string code)
        {
            return new Customer(code);
        }

        /// <summary>
        /// Returns -1 when no Client row has this account code, without building a Customer, so a
        /// caller can test for -1 before constructing one by code.
        /// </summary>
        public static int FastFindIdByCode(string code)
        {
            return
                DatabaseContext.ExecuteCommand<int>(
                    @"SELECT IsNull((SELECT DCLink 
                                          FROM Client 
                                          WHERE Account = '" + (code ?? string.Empty).Replace("'", "''") + @"'), -1) "
                );
        }
    }
}
