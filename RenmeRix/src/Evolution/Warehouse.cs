using System;
using System.Data;
using System.Linq;

namespace RenmeRix.Evolution
{
    /// <summary>
    /// Class to represent a Warehouse
    /// </summary>
    public class Warehouse : FieldData
    {
        // Properties
        /// <summary>
        /// Id of the Warehouse
        /// </summary>
        public int Id
        {
            get { return this.GetField<int>("WhseLink"); }
            set { this.SetField("WhseLink", value); }
        }

        /// <summary>
        /// Code of the Warehouse
        /// </summary>
        public string Code
        {
            get { return this.GetField<string>("Code"); }
            set { this.SetField("Code", value); }
        }

        /// <summary>
        /// Description of the Warehouse
        /// </summary>
        public string Description
        {
            get { return this.GetField<string>("Name"); }
            set { this.SetField("Name", value); }
        }

        // Constructor
        /// <summary>
        /// Empty constructor.  Auto populates with default values
        /// </summary>
        public Warehouse()
            : base()
        {
            this.RawFieldData = NewRawFieldData("WhseMst");
        }

        /// <summary>
        /// Entity constructor.  Takes a warehouse code as a parameter.
        /// </summary>
        /// <param name="code">Code of warehouse to load from database</param>
        public Warehouse(string code)
            : base()
        {
            DataTable results = DatabaseContext.ExecuteCommandDataTable(@"SELECT *
                        FROM WhseMst
                        WHERE Code = '" + (code ?? "").Replace("'", "''") + @"' ");
            if (results != null && results.Rows.Count == 1)
            {
                this.RawFieldData = results.Rows[0];
            }
            else
            {
                throw new Exception("Unable to find warehouse with code '" + code + "'");
            }
        }

        /// <summary>
        /// Entity constructor.  Takes a record ID as a parameter.
        /// </summary>
        /// <param name="id">Record ID of warehouse to load from database</param>
        public Warehouse(int id)
            : base()
        {
            DataTable results = DatabaseContext.ExecuteCommandDataTable(@"SELECT *
                        FROM WhseMst
                        WHERE WhseLink = '" + id.ToString() + @"' ");
            if (results != null && results.Rows.Count == 1)
            {
                this.RawFieldData = results.Rows[0];
            }
            else
            {
                throw new Exception("Unable to find warehouse with ID '" + id.ToString() + "'");
            }
        }

        /// <summary>
        /// Gets a Warehouse record based on the criteria supplied.
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public static Warehouse Get(string criteria)
        {
            string sqlCommand = @"SELECT WhseLink 
                           FROM WhseMst ";
            if (criteria.Trim() != "")
            {
                sqlCommand = sqlCommand + "WHERE " + criteria;
            }
            return new Warehouse(DatabaseContext.ExecuteCommand<int>(sqlCommand));
        }

        /// <summary>
        /// Method to search for a Warehouse record based on its Code.
        /// </summary>
        /// <param name="code">Warehouse code</param>
        /// <returns>Record ID of the found Warehouse, or -1 if not found</returns>
        public static int FastFindIdByCode(string code)
        {
            return (DatabaseContext.ExecuteCommand<int>(@"SELECT IsNull((SELECT WhseLink 
                                          FROM WhseMst 
                                          WHERE Code = '" + (code ?? "").Replace("'", "''") + @"'), -1) "));
        }

        /// <summary>
        /// Method to search for a Warehouse record based on its Code.
        /// </summary>
        /// <param name="code">Warehouse code</param>
        /// <returns>Record ID of the matching Warehouse entity, or -1 if not found</returns>
        public static int FindByCode(string code)
        {
            return FastFindIdByCode(code);
        }
    }
}
