/*
 * Loads worker rows from _smtblWorker for use as a request's technician, either fully by id or
 * code, or as just an id by code. The constructors require exactly one matching row and throw
 * otherwise. FastFindIdByCode instead reports a missing code as -1 without throwing.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class ServiceTechnician : FieldData
    {
        #region Constructors

        /// <summary>
        /// Used when creating a new instance
        /// </summary> 
        public ServiceTechnician()
        {
            RawFieldData = NewRawFieldData("_smtblWorker");
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceTechnician(int id)
        {
            // Unlike the code-master types, id 0 is queried like any other id, so it throws unless
            // one worker row has AutoIdx 0.
            DataTable existingRawFieldData = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblWorker WHERE AutoIdx = '" + id + "' ");

            if (existingRawFieldData != null && existingRawFieldData.Rows.Count == 1)
            {
                RawFieldData = existingRawFieldData.Rows[0];
            }
            else
            {
                throw new Exception("Unable to find service technician with id '" + id + "'");
            }
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceTechnician(string code)
        {
            // Quotes in the code are doubled and a null is sent as empty. A duplicated code throws
            // just as a missing one does.
            DataTable existingRawFieldData = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblWorker WHERE cCode = '" + (code ?? "").Replace("'", "''") + "' ");

            if (existingRawFieldData != null && existingRawFieldData.Rows.Count == 1)
            {
                RawFieldData = existingRawFieldData.Rows[0];
            }
            else
            {
                throw new Exception("Unable to find service technician with code '" + code + "'");
            }
        }

        #endregion

        #region Code_Properties

        public int Id
        {
            get { return GetField<int>("AutoIdx"); }
            set { SetField("AutoIdx", value); }
        }

        #endregion

        #region Methods

        public static ServiceTechnician GetByCode(string code)
        {
            return new ServiceTechnician(code);
        }

        /// <summary>
        /// Returns only the id, without loading the row. A missing code yields -1, so callers must
        /// test for -1, not 0. The inner select must return at most one value, so a code held by
        /// several workers makes the query fail.
        /// </summary>
        public static int FastFindIdByCode(string code)
        {
            string sql = @"SELECT IsNull((SELECT AutoIdx 
                                       FROM _smtblWorker 
                                       WHERE cCode = '" + (code ?? "").Replace("'", "''") + "'), -1) ";

            return DatabaseContext.ExecuteCommand<int>(sql);
        }

        #endregion
    }
}
