/*
 * A service task: one row of _smtblServiceTask (AutoIdx, cCode, cDescription, iCustomerId,
 * iRequestTypeId, iServiceRequestId, iWorkerId, cSOLineProjectCode). Save fills the columns this
 * task leaves empty from a template task, then inserts or updates the row.
 */
using System.Data;

namespace RenmeRix.Evolution
{
    public class ServiceTask : FieldData
    {
        public ServiceTask()
        {
            RawFieldData = NewRawFieldData("_smtblServiceTask");
        }

        private ServiceTask(int id)
        {
            LoadRow("SELECT * FROM _smtblServiceTask WHERE AutoIdx = @value", id, "Unable to find service task with id '" + id + "'");
        }

        private ServiceTask(string code)
        {
            LoadRow("SELECT * FROM _smtblServiceTask WHERE cCode = @value", code, "Unable to find service task with code '" + code + "'");
        }

        /// <summary>The task with this code; throws when there is none.</summary>
        public static ServiceTask GetByCode(string code) => new ServiceTask(code);

        public int Id => GetField<int>("AutoIdx");
        public string Code { get => GetField<string>("cCode"); set => SetField("cCode", value); }
        public string Description { get => GetField<string>("cDescription"); set => SetField("cDescription", value); }
        public int CustomerId { get => GetField<int>("iCustomerId"); set => SetField("iCustomerId", value); }
        public int RequestTypeId { get => GetField<int>("iRequestTypeId"); set => SetField("iRequestTypeId", value); }
        public int ServiceRequestId { get => GetField<int>("iServiceRequestId"); set => SetField("iServiceRequestId", value); }
        public int WorkerId { get => GetField<int>("iWorkerId"); set => SetField("iWorkerId", value); }
        public string SOLineProjectCode { get => GetField<string>("cSOLineProjectCode"); set => SetField("cSOLineProjectCode", value); }

        /// <summary>Copies the template task's values into the columns that are still NULL here (0 means no template), then saves.</summary>
        public void Save(int templateServiceTaskId)
        {
            if (templateServiceTaskId != 0)
            {
                DataRow template = new ServiceTask(templateServiceTaskId).RawFieldData;
                foreach (DataColumn column in template.Table.Columns)
                    if (column.ColumnName != "AutoIdx" && RawFieldData.Table.Columns.Contains(column.ColumnName) && RawFieldData[column.ColumnName] is System.DBNull)
                        SetField(column.ColumnName, template[column]);
            }
            SaveToDB("_smtblServiceTask", "AutoIdx");
        }
    }
}
