/*
 * Holds one service request row of _smtblServiceRequest, loaded by id or by request number, or
 * created blank with the current time. Plain properties map straight to columns. Properties typed
 * as related objects build a fresh object from the stored id on every read, while their setters
 * store only the id. Save assigns the next request number from _smtblDefaults when none is set,
 * writes the row, and then updates or creates the matching task, whose code is the request number
 * plus "-1".
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class ServiceRequest : FieldData
    {
        #region Constructors

        /// <summary>
        /// Used when creating a new instance
        /// </summary> 
        public ServiceRequest()
        {
            RawFieldData = NewRawFieldData("_smtblServiceRequest");

            // Only new requests get a creation time here; the loading constructors keep the stored
            // dtStamp.
            CreationDate = DateTime.Now;
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceRequest(int id)
        {
            // Id 0 is queried like any other value, so it throws unless exactly one row has that
            // AutoIdx.
            DataTable existingRawFieldData = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblServiceRequest WHERE AutoIdx = '" + id + "' ");

            if (existingRawFieldData != null && existingRawFieldData.Rows.Count == 1)
            {
                RawFieldData = existingRawFieldData.Rows[0];
            }
            else
            {
                throw new Exception("Unable to find service request with id '" + id + "'");
            }
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceRequest(string codeOrRequestNo)
        {
            // Matches cRequestNo only, so the "code" here is the request number. Quotes are
            // doubled and a null is sent as an empty string.
            DataTable existingRawFieldData = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblServiceRequest WHERE cRequestNo = '" + (codeOrRequestNo ?? "").Replace("'", "''") + "' ");

            if (existingRawFieldData != null && existingRawFieldData.Rows.Count == 1)
            {
                RawFieldData = existingRawFieldData.Rows[0];
            }
            else
            {
                throw new Exception("Unable to find service request with code '" + codeOrRequestNo + "'");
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
            get { return GetField<string>("cRequestNo"); }
            set { SetField("cRequestNo", value); }
        }

        public ServiceAsset ServiceAsset
        {
            // Each read builds a new ServiceAsset from iServiceAssetID. The setter stores only
            // value.Id, so assigning null throws, as it does for every object-typed setter here.
            get { return new ServiceAsset(GetField<int>("iServiceAssetID")); }
            set { SetField("iServiceAssetID", value.Id); }
        }

        public Customer Customer
        {
            get { return new Customer(GetField<int>("iClientID")); }
            set { SetField("iClientID", value.Id); }
        }

        public string Contact
        {
            get { return GetField<string>("cContact"); }
            set { SetField("cContact", value); }
        }

        public string Telephone
        {
            get { return GetField<string>("cContactNo"); }
            set { SetField("cContactNo", value); }
        }

        public string RequestedBy
        {
            get { return GetField<string>("cRequestedBy"); }
            set { SetField("cRequestedBy", value); }
        }

        /// <summary>
        /// ErrorCodeId and ErrorCode share iErrorCodeId, so setting either one changes both.
        /// </summary>
        public int ErrorCodeId
        {
            get { return GetField<int>("iErrorCodeId"); }
            set { SetField("iErrorCodeId", value); }
        }

        public ErrorCode ErrorCode
        {
            get { return new ErrorCode(GetField<int>("iErrorCodeId")); }
            set { SetField("iErrorCodeId", value.Id); }
        }

        /// <summary>
        /// ModelId and Model share iModelID. Model loads through ServiceModel's id constructor,
        /// which throws when the stored id, 0 included, does not match exactly one row.
        /// </summary>
        public int ModelId
        {
            get { return GetField<int>("iModelID"); }
            set { SetField("iModelID", value); }
        }

        public ServiceModel Model
        {
            get { return new ServiceModel(GetField<int>("iModelID")); }
            set { SetField("iModelID", value.Id); }
        }

        public double BudgetedCost
        {
            get { return GetField<double>("fCost"); }
            set { SetField("fCost", value); }
        }

        public double BudgetedRevenue
        {
            get { return GetField<double>("fRevenue"); }
            set { SetField("fRevenue", value); }
        }

        public double BudgetedMarginPercent
        {
            // Margin over cost as a percentage. Revenue 150 on cost 100 gives 150/100*100-100 =
            // 50. A zero cost is divided as 1, so revenue 150 then gives 14900 and revenue 0 gives
            // -100.
            get { return ((BudgetedRevenue / (BudgetedCost == 0 ? 1 : BudgetedCost)) * 100) - 100; }
        }

        public string RequestNo
        {
            // Another name for Code; both read and write cRequestNo.
            get { return Code; }
            set { Code = value; }
        }

        public int RequestTypeId
        {
            // Returns the Id of the loaded RequestType rather than the raw column, so every read
            // also loads that record.
            get { return new RequestType(GetField<int>("iRequestTypeId")).Id; }
            set { SetField("iRequestTypeId", value); }
        }

        public RequestType RequestType
        {
            get { return new RequestType(GetField<int>("iRequestTypeId")); }
            set { SetField("iRequestTypeId", value.Id); }
        }

        public int StatusId
        {
            // Loads the status before returning its Id. A stored 0 returns 0 through ServiceCode's
            // blank-record path, while a nonzero id with no row throws.
            get { return new ServiceStatus(GetField<int>("iStatusId")).Id; }
            set { SetField("iStatusId", value); }
        }

        public ServiceStatus Status
        {
            get { return new ServiceStatus(GetField<int>("iStatusId")); }
            set { SetField("iStatusId", value.Id); }
        }

        public string OrderNumber
        {
            get { return GetField<string>("cOrderNo"); }
            set { SetField("cOrderNo", value); }
        }

        public int TechnicianId
        {
            // Loads the worker before returning its Id. ServiceTechnician queries even id 0, so
            // any stored id without exactly one _smtblWorker row throws.
            get { return new ServiceTechnician(GetField<int>("iTechnicianId")).Id; }
            set { SetField("iTechnicianId", value); }
        }

        public ServiceTechnician Technician
        {
            get { return new ServiceTechnician(GetField<int>("iTechnicianId")); }
            set { SetField("iTechnicianId", value.Id); }
        }

        public int ServiceAreaId
        {
            // Goes through ServiceCode's id constructor, so a stored 0 returns 0 and an unknown
            // nonzero id throws.
            get { return new ServiceArea(GetField<int>("iAreaId")).Id; }
            set { SetField("iAreaId", value); }
        }

        public ServiceArea ServiceArea
        {
            get { return new ServiceArea(GetField<int>("iAreaId")); }
            set { SetField("iAreaId", value.Id); }
        }

        public int BusinessUnitId
        {
            get { return new BusinessUnit(GetField<int>("iDepartmentId")).Id; }
            set { SetField("iDepartmentId", value); }
        }

        public BusinessUnit BusinessUnit
        {
            get { return new BusinessUnit(GetField<int>("iDepartmentId")); }
            set { SetField("iDepartmentId", value.Id); }
        }

        public int ContractId
        {
            get { throw new Exception("This feature is not yet supported"); }
            set { throw new Exception("This feature is not yet supported"); }
        }

        public string Contract
        {
            get { throw new Exception("This feature is not yet supported"); }
            set { throw new Exception("This feature is not yet supported"); }
        }

        public DateTime CreationDate
        {
            // dtStamp is set only by the blank constructor, since the setter is private.
            get { return GetField<DateTime>("dtStamp"); }
            private set { SetField("dtStamp", value); }
        }

        public DateTime LoggedDate
        {
            get { return GetField<DateTime>("dLoggedDate"); }
            private set { SetField("dLoggedDate", value); }
        }

        public DateTime ScheduledDate
        {
            get { return GetField<DateTime>("dScheduledDate"); }
            private set { SetField("dScheduledDate", value); }
        }

        public DateTime ArrivalDate
        {
            get { return GetField<DateTime>("dArrivalDate"); }
            private set { SetField("dArrivalDate", value); }
        }

        public DateTime CompletionDate
        {
            get { return GetField<DateTime>("dCompletedDate"); }
            private set { SetField("dCompletedDate", value); }
        }

        public string Description
        {
            get { return GetField<string>("cDescription"); }
            set { SetField("cDescription", value); }
        }

        #endregion

        #region Methods

        public void Save(int TemplateServiceTaskId)
        {
            // An empty or all-space request number triggers numbering. A number that is already
            // set is kept.
            if (RequestNo.Trim() == "")
            {
                // Builds the prefix followed by the counter, zero-padded to iServiceRequestNoPad
                // digits. For example, prefix "SR", counter 42 and pad 6 give "SR000042".
                // The counter is raised first and the number it held is read back in the same
                // transaction, whose lock keeps a concurrent save from taking the same number.
                // A null counter is treated as 0 when it is raised.
                string sql = @"BEGIN TRAN
                               UPDATE _smtblDefaults SET NextServiceReqNo = IsNull(NextServiceReqNo, 0) + 1
                               SELECT NextServiceReqChar + RIGHT('0000000000' + CAST(NextServiceReqNo - 1 AS varchar(10)), iServiceRequestNoPad)
                                FROM _smtblDefaults
                               COMMIT TRAN ";
                RequestNo = DatabaseContext.ExecuteCommand<string>(sql);
            }

            // The row is written before the task is built, because the task copies this request's
            // Id.
            SaveToDB("_smtblServiceRequest", "AutoIdx");

            ServiceTask serviceTask = null;
            try
            {
                // Only a failed lookup, meaning no task with this code, leads to the catch, which
                // builds a new task with the same code. A failure after the task is found is
                // thrown as it is, so no second task is made.
                serviceTask = ServiceTask.GetByCode(RequestNo + "-1"); //This may fail if the service request no longer has its related task record, ignore failure and insert
                serviceTask.Description = Description;
                serviceTask.CustomerId = this.Customer.Id;
                serviceTask.RequestTypeId = RequestTypeId;
                serviceTask.ServiceRequestId = Id;
                serviceTask.WorkerId = Technician.Id;
                serviceTask.SOLineProjectCode = this.ServiceAsset.Code;
                serviceTask.Save(TemplateServiceTaskId);
            }
            catch when (serviceTask == null)
            {
                // Same fields as the update path, plus the task code, which is set only when
                // creating.
                serviceTask = new ServiceTask();
                serviceTask.Code = RequestNo + "-1";
                serviceTask.Description = Description;
                serviceTask.CustomerId = this.Customer.Id;
                serviceTask.RequestTypeId = RequestTypeId;
                serviceTask.ServiceRequestId = Id;
                serviceTask.WorkerId = Technician.Id;
                serviceTask.SOLineProjectCode = this.ServiceAsset.Code;
                serviceTask.Save(TemplateServiceTaskId);
            }
        }

        #endregion
    }
}
