/*
 * Maps one row of _btblBINLocation to an object through FieldData. A bin can be loaded by name or
 * by id, or started from a blank row. Name is stored in cBinLocationName.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class BinLocation : FieldData
    {
       
		#region Properties
       

        public int Id
        {
            get { return GetField<int>("idBinLocation"); }
            set { SetField("idBinLocation", value); }
        }
        
        
        public string Name
        {
            get { return GetField<string>("cBinLocationName"); }
            set { SetField("cBinLocationName", value); }
        }
        #endregion

        #region Methods
        public BinLocation(string name)
        {
            // The name is quote-doubled, and null is searched as empty. Exactly one row must
            // match, so duplicate names throw as well.
            DataTable dt = DatabaseContext.ExecuteCommandDataTable(
                  "SELECT *"
                + "\r\n                        FROM _btblBINLocation"
                + "\r\n                        WHERE cBinLocationName = '" + (name ?? "").Replace("'", "''") + "' ");
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find bin location with name = '" + name + "'");
        }
        
        public BinLocation()
        {
            // Blank row for a new bin. This class has no Save, so this row is only filled in
            // memory here.
            RawFieldData = NewRawFieldData("_btblBINLocation");
        }

        public BinLocation(int id)
        {
            DataTable dt = DatabaseContext.ExecuteCommandDataTable(
                  "SELECT *"
                + "\r\n                        FROM _btblBINLocation"
                + "\r\n                        WHERE idBinLocation = '" + id.ToString() + "' ");
            // Zero rows or more than one row throws.
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find bin location with Id = '" + id.ToString() + "'");
        }

        /// <summary>
        /// Despite its name, it passes the code to the name constructor, so the value is matched
        /// against cBinLocationName.
        /// </summary>
        public static BinLocation GetByCode(string code)
        {
            return new BinLocation(code);
        }

        #endregion
    } //BinLocation
} //RenmeRix.Evolution
