/*
 * Loads and saves equipment models from _smtblModels, each tied to one class and one make through
 * fk_iClassId and fk_iMakeId. A model code is looked up together with its class and make ids, so
 * the same code can be found under different pairs. The ServiceClass and ServiceMake properties
 * build those objects from the stored ids on every read, and Save reads both before writing the
 * row.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace RenmeRix.Evolution
{
    public class ServiceModel : FieldData
    {
        #region Constructors

        /// <summary>
        /// Used when creating a new instance
        /// </summary> 
        public ServiceModel()
        {
            RawFieldData = NewRawFieldData("_smtblModels");
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceModel(int id)
        {
            // Id 0 is queried like any other value and throws when no single row has it.
            DataTable existingRawFieldData = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblModels WHERE AutoIdx = '" + id + "' ");

            if (existingRawFieldData != null && existingRawFieldData.Rows.Count == 1)
            {
                RawFieldData = existingRawFieldData.Rows[0];
            }
            else
            {
                throw new Exception("Unable to find service model with id '" + id + "'");
            }
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceModel(ServiceClass cls, ServiceMake make, string code)
        {
            // cls and make must be non-null, because their Id is read while the query is built.
            // The code is quote-doubled, and all three values must match exactly one row.
            DataTable existingRawFieldData = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblModels WHERE cCode = '" + (code ?? "").Replace("'", "''") + "' AND fk_iClassId = " + cls.Id + " AND fk_iMakeId = " + make.Id + " ");

            if (existingRawFieldData != null && existingRawFieldData.Rows.Count == 1)
            {
                RawFieldData = existingRawFieldData.Rows[0];
            }
            else
            {
                throw new Exception("Unable to find service model with code '" + code + "'");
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

        /// <summary>
        /// Each read loads the class through ServiceCode's id constructor, so a stored 0 gives a
        /// blank record rather than an error.
        /// </summary>
        public ServiceClass ServiceClass
        {
            get { return new ServiceClass(GetField<int>("fk_iClassId")); }
            set { SetField("fk_iClassId", value.Id); }
        }

        public ServiceMake ServiceMake
        {
            get { return new ServiceMake(GetField<int>("fk_iMakeId")); }
            set { SetField("fk_iMakeId", value.Id); }
        }

        #endregion

        #region Methods

        public static ServiceModel GetByCode(ServiceClass cls, ServiceMake make, string code)
        {
            return new ServiceModel(cls, make, code);
        }

        public int Save()
        {
            try
            {
                // The property is read only for its lookup. ServiceCode gives a blank record for
                // id 0, so that case is turned into the message compared below, the one ServiceCode
                // words with ParentClassName, for example "Service Class" for this type. Only that
                // text becomes the friendlier error; any other exception stops the save as it is.
                if (this.ServiceClass.Id == 0) throw new Exception("Unable to find Service Class with id '0'");
            }
            catch (Exception ex)
            {
                if (ex.Message == "Unable to find Service Class with id '0'") throw new Exception("Please specify a valid Service Class to link this Service Model to");
                throw;
            }
            try
            {
                if (this.ServiceMake.Id == 0) throw new Exception("Unable to find Service Make with id '0'");
            }
            catch (Exception ex)
            {
                if (ex.Message == "Unable to find Service Make with id '0'") throw new Exception("Please specify a valid Service Make to link this Service Model to");
                throw;
            }

            // The stamp and user id 1 are set on every save. Unlike ServiceCode.Save, this does
            // not touch iServiceItemID.
            SetField("dtStamp", DateTime.Now);
            SetField("iUserId", 1);

            // Save record to database
            SaveToDB("_smtblModels", "AutoIdx");

            return Id;
        }

        #endregion
    }
}
