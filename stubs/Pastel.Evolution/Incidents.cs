// Stands in for the accounting system's SDK: incidents (Incidents), their actions (IncidentLog) and incident types.
using System;
using System.Data;

namespace Pastel.Evolution
{
    public class Incident : BusinessObject
    {
        public Incident() : base("Incidents", "idIncident") { }
        /// <summary>The incident with the reference, e.g. "INC000123"; throws when there is none.</summary>
        public Incident(string reference) : base("Incidents", "idIncident", "cReference", reference) { }

        public int ID => (int)LongID;
        public string Reference => Get<string>("cReference");
        public string Outline { get => Get<string>("cOutline"); set => Set("cOutline", value); }
        public DateTime DueBy { get => Get<DateTime>("dDueBy"); set => Set("dDueBy", value); }
        public int PersonID { get => Get<int>("iPersonID"); set => Set("iPersonID", value); }
        public Customer Customer
        {
            get => Get<int>("iDebtorID") is int id && id > 0 ? new Customer(id) : null;
            set => Set("iDebtorID", value?.LongID ?? 0);
        }
        public int IncidentTypeID { get => Get<int>("iIncidentTypeID"); set => Set("iIncidentTypeID", value); }
        public IncidentType IncidentType => new IncidentType(IncidentTypeID);

        public IncidentLogEntry NewAction() => new IncidentLogEntry();

        /// <summary>
        /// Saves the incident with the action. A new incident gets its reference first: the prefix and the next
        /// number, padded with zeros, from _rtblCMDefaults, whose counter then moves on.
        /// </summary>
        public void Post(IncidentLogEntry action)
        {
            if (LongID == 0)
            {
                DataRow defaults = Db.Table("SELECT idCMDefaults, vIncidentPrefix, iIncidentPadLength, iIncidentNextNo FROM _rtblCMDefaults").Rows[0];
                int next = Db.Get<int>(defaults, "iIncidentNextNo");
                Set("cReference", Db.Get<string>(defaults, "vIncidentPrefix") + next.ToString().PadLeft(Db.Get<int>(defaults, "iIncidentPadLength"), '0'));
                Db.Exec("UPDATE _rtblCMDefaults SET iIncidentNextNo = @p1 WHERE idCMDefaults = @p0", Db.Get<int>(defaults, "idCMDefaults"), next + 1);
                Set("dCreated", DateTime.Now);
                Set("iAgentID", action.RawFieldData["iAgentID"]);
            }
            Save();
            action.RawFieldData["iIncidentID"] = ID;
            action.RawFieldData["dLogged"] = DateTime.Now;
            action.Save();
        }
    }

    /// <summary>An action on an incident: who did what.</summary>
    public class IncidentLogEntry : BusinessObject
    {
        private Agent agent;
        internal IncidentLogEntry() : base("IncidentLog", "idIncidentLog") { }

        public Agent Agent { get => agent; set { agent = value; Set("iAgentID", value?.LongID ?? 0); } }
        public string Resolution { get => Get<string>("cResolution"); set => Set("cResolution", value); }
    }

    public class IncidentType : BusinessObject
    {
        internal IncidentType(int id) : base("IncidentTypes", "idIncidentType", "idIncidentType", id) { }

        /// <summary>The incident types the SQL condition selects: id, then description.</summary>
        public static DataTable List(string where) => Db.Table("SELECT idIncidentType, cDescription FROM IncidentTypes WHERE " + where);

        public string Description => Get<string>("cDescription");
    }
}
