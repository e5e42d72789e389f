/*
 * A make entry in the code master (cType "MAK") that can be linked to a class through
 * _smtblMakeClass rows holding iMakeId and iClassId. The ServiceClass setter only records the
 * class to link in a field. Save(object) then saves the make and adds the link in one transaction.
 */
using System;
using System.Drawing;

namespace RenmeRix.Evolution
{
    public class ServiceMake : ServiceCode
    {
        #region Constructors

        /// <summary>
        /// Used when creating a new instance
        /// </summary> 
        public ServiceMake()
        {
            SetField("cType", "MAK");
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceMake(int Id) : base(Id) { }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceMake(string Code) : base(Code, "MAK") { }

        #endregion

        #region Code_Properties

        /// <summary>
        /// Set only through the ServiceClass setter. A value of 0 means no class was chosen, and
        /// Save(object) throws in that case.
        /// </summary>
        private int _serviceClassId;

        public ServiceClass ServiceClass
        {
            get
            {
                // Reads the link table, not _serviceClassId, so a class that was just set is not
                // seen here until it is saved. A make linked to several classes gives the class it
                // was linked to last. No link gives 0, which ServiceCode turns into a blank class.
                string sql = @"SELECT IsNull((SELECT TOP 1 iClassId FROM _smtblMakeClass WHERE iMakeId = " + Id + " ORDER BY AutoIdx DESC), 0) AS iClassId ";
                return new ServiceClass(DatabaseContext.ExecuteCommand<int>(sql));
            }
            set { _serviceClassId = value.Id; }
        }

        #endregion

        #region Methods

        public static ServiceMake GetByCode(string code)
        {
            // A blank code gives null rather than an exception, while a null code throws on Trim.
            if (code.Trim() == "") return null;

            return new ServiceMake(code);
        }

        public int Save(object Logging)
        {
            int savedObjectId = 0;
            try
            {
                DatabaseContext.BeginTran();

                if (_serviceClassId == 0) throw new Exception("Please specify a valid Service Class to link this Service Make to");

                // Calls the inherited ServiceCode.Save to write the make row, whose Id the link
                // needs.
                Save();
                if (Id == 0) throw new Exception("Failed to correctly save Service Make, Id field value is 0 after save");

                string sql = @"SELECT IsNull((SELECT IsNull(AutoIdx, 0) AS AutoIdx FROM _smtblMakeClass WHERE iMakeId = " + Id + " AND iClassId = " + _serviceClassId + "), 0)";
                // The link is added only when this exact make-class pair is missing, so saving
                // twice does not duplicate it; an existing pair is only logged.
                if (DatabaseContext.ExecuteCommand<int>(sql) == 0)
                {
                    sql = "INSERT INTO _smtblMakeClass (iClassId, iMakeId) VALUES                      ({0}     , {1}    ) ";
                    sql = string.Format(sql, _serviceClassId, Id);
                    DatabaseContext.ExecuteCommandNonQuery(sql);
                }
                else
                {
                    Log.Write("Service make with Id = " + Id + " is already linked to class with Id " + _serviceClassId, Color.Green, "Save", "", false);
                }

                DatabaseContext.CommitTran();

                savedObjectId = Id;
            }
            catch
            {
                // Any failure, including both checks above, rolls back the make row and the link,
                // then rethrows the original exception.
                if (DatabaseContext.IsTransactionPending) DatabaseContext.RollbackTran();

                throw;
            }

            return savedObjectId;
        }

        #endregion
    }
}
