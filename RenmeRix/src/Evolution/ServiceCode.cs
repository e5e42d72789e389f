/*
 * Loads, edits and saves one row of the shared _smtblCodeMaster table, which holds several kinds
 * of short code told apart by cType. A record comes from the id constructor, from the
 * code-and-type constructor, or from a blank row for a new entry. Properties then read and write
 * columns of that row through GetField and SetField, and Save writes the row back and returns its
 * id. Subclasses fix the cType for their own kind and inherit the lookups and the save.
 */
using System;
using System.Data;
using System.Text;

namespace RenmeRix.Evolution
{
    public class ServiceCode : FieldData
    {
        #region Constructors

        /// <summary>
        /// Used when creating a new instance
        /// </summary> 
        public ServiceCode()
        {
            RawFieldData = NewRawFieldData("_smtblCodeMaster");
        }

        // Properties
        public string ParentClassName
        {
            // Built from the runtime type, so each subclass gets its own name. For example,
            // ServiceClass gives "Service Class", because a space goes before every capital except
            // the first. The not-found errors below use this name, which is why it is read before
            // RawFieldData is set.
            get
            {
                string name = GetType().UnderlyingSystemType.Name;
                StringBuilder newName = new StringBuilder();

                foreach (char nextChar in name)
                {
                    if (Char.IsUpper(nextChar) == true && newName.Length > 0) newName.Append(' ');
                    newName.Append(nextChar);
                }

                return newName.ToString();
            }
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceCode(int id)
        {
            // Id 0 runs no query. It gives a blank, unsaved row with AutoIdx 0, so loading id 0
            // never throws.
            if (id == 0)
            {
                RawFieldData = NewRawFieldData("_smtblCodeMaster");
                SetField("AutoIdx", 0);
            }
            else
            {
                DataTable existingRawFieldData = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblCodeMaster WHERE AutoIdx = '" + id + "' ");

                // Exactly one row must match. No row or a null table throws, naming the type with
                // its spaced name.
                if (existingRawFieldData != null && existingRawFieldData.Rows.Count == 1)
                {
                    RawFieldData = existingRawFieldData.Rows[0];
                }
                else
                {
                    throw new Exception("Unable to find " + ParentClassName + " with id '" + id + "'");
                }
            }
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceCode(string code, string type)
        {
            // Single quotes are doubled, so AB'C is sent as AB''C, and a null code or type is sent
            // as an empty string. Both code and type must match the same single row.
            DataTable existingRawFieldData = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblCodeMaster WHERE cCode = '" + (code ?? "").Replace("'", "''") + "' AND cType = '" + (type ?? "").Replace("'", "''") + "' ");

            if (existingRawFieldData != null && existingRawFieldData.Rows.Count == 1)
            {
                RawFieldData = existingRawFieldData.Rows[0];
            }
            else
            {
                throw new Exception("Unable to find " + ParentClassName + " with code '" + code + "'");
            }
        }

        #endregion

        #region Code_Properties

        public int Id
        {
            get { return GetField<int>("AutoIdx"); }
            set { SetField("AutoIdx", value); }
        }

        public string Code
        {
            get { return GetField<string>("cCode"); }
            set { SetField("cCode", value); }
        }

        public string Description
        {
            get { return GetField<string>("cDescription"); }
            set { SetField("cDescription", value); }
        }

        #endregion

        #region Methods

        public static ServiceCode GetByCode(string code, string type)
        {
            return new ServiceCode(code, type);
        }

        /// <summary>
        /// Every save overwrites the stamp with the current time, the user id with 1 and
        /// iServiceItemID with 0. It then returns Id as it stands after SaveToDB.
        /// </summary>
        public int Save()
        {
            SetField("dtStamp", DateTime.Now);
            SetField("iUserId", 1);
            SetField("iServiceItemID", 0);

            // Save record to database
            SaveToDB("_smtblCodeMaster", "AutoIdx");

            return Id;
        }

        #endregion
    }
}
