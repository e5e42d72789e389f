/*
 * Builds, loads and saves sales orders (DocType 4), with headers in the InvNum table and lines in
 * _btblInvoiceLines. A new order starts with fixed header defaults and an empty line list. Loading
 * by order number reads the header row, then loads each line through OrderDetail. Saving checks
 * the customer and copies its name and tax number into blank fields. For orders not yet stored, it
 * also fills extra zero defaults and an automatic number. It then writes the header, renumbers and
 * saves each line, and advances the next order number through OrderDefaults.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace RenmeRix.Evolution
{
    public class SalesOrder : FieldData
    {
        /// <summary>
        /// Supplies the next order number during Save and is advanced once every save finishes.
        /// </summary>
        public OrderDefaults orderDefaults;

        public SalesOrder()
        {
            orderDefaults = new OrderDefaults();
            RawFieldData = NewRawFieldData("InvNum");
            // DocType 4 marks the row as a sales order; the loading constructor filters on the
            // same value, so changing one means changing the other.
            SetField("DocType", 4);
            SetField("DocVersion", 1);
            SetField("DocState", 1);
            Description = "Sales Order";
            InvoiceDate = DateTime.Now;
            OrderDate = DateTime.Now;
            DueDate = DateTime.Now;
            DeliveryDate = DateTime.Now;
            TaxInclusive = false;
            SetField("Email_Sent", 1);
            SetField("fExchangeRate", 1);
            // Detail starts empty rather than null, because Save iterates it without a null check.
            Detail = new List<OrderDetail>();
        }
        public SalesOrder(string OrderNumber)
        {
            orderDefaults = new OrderDefaults();
            // Only a row with this order number and DocType 4 qualifies; no match or more than one
            // match throws below.
            DataTable dt =
            DatabaseContext.ExecuteCommandDataTable(
            "SELECT * FROM InvNum WHERE OrderNum = '" + (OrderNumber ?? string.Empty).Replace("'", "''") + "' AND DocType = 4 "
            );

            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
                // Lines are read in iLineID order, so Detail keeps the sequence Save assigned when
                // it numbered them.
                DataTable lines = DatabaseContext.ExecuteCommandDataTable("SELECT idInvoiceLines FROM _btblInvoiceLines WHERE iInvoiceID = " + Id.ToString() + " ORDER BY iLineID ");
                if (lines.Rows.Count == 0)
                {
                    Detail = new List<OrderDetail>();
                    return;
                }

                Detail = new List<OrderDetail>();
                foreach (DataRow line in lines.Rows)
                {
                    // Each line is loaded by its own id, so an order with n lines costs n further
                    // queries.
                    Detail.Add(new OrderDetail(Convert.ToInt64(line["idInvoiceLines"])));
                }
            }
            else
            {
                throw new Exception("Unable to find sales order with order number '" + OrderNumber + "'");
            }
        }


        #region Properties

        public int Id
        {
            get { return GetField<Int32>("AutoIndex"); }
            set { SetField("AutoIndex", value); }
        }

        public int ID
        {
            get { return GetField<Int32>("AutoIndex"); }
            set { SetField("AutoIndex", value); }
        }
        public Customer Customer
        {
            // Builds a new Customer from the database on every read, so each access is a fresh
            // query; an AccountID of 0 means no customer and yields null.
            get
            {
                int iId = GetField<Int32>("AccountID");
                if (iId == 0)
                {
                    return null;
                }
                return new Customer(iId);
            }
            // The assigned customer must not be null, since only its Id is stored in AccountID.
            set { SetField("AccountID", value.Id); }
        }
        public string Description
        {
            get { return GetField<String>("Description"); }
            set { SetField("Description", value); }
        }
        public DateTime InvoiceDate
        {
            get { return GetField<DateTime>("InvDate"); }
            set { SetField("InvDate", value); }
        }
        public DateTime OrderDate
        {
            get { return GetField<DateTime>("OrderDate"); }
            set { SetField("OrderDate", value); }
        }
        public DateTime DueDate
        {
            get { return GetField<DateTime>("DueDate"); }
            set { SetField("DueDate", value); }
        }
        public DateTime DeliveryDate
        {
            get { return GetField<DateTime>("DeliveryDate"); }
            set { SetField("DeliveryDate", value); }
        }
        public bool TaxInclusive
        {
            get { return GetField<bool>("TaxInclusive"); }
            set { SetField("TaxInclusive", value); }
        }
        public string OrderNum
        {
            get { return GetField<String>("OrderNum"); }
            set { SetField("OrderNum", value); }
        }

        public bool UseAutoOrderNumbering
        {
            // Read from OrdersDf on every access, not cached; the AutoCustNo flag of the SO prefix
            // row decides whether Save assigns a number.
            get
            {
                return DatabaseContext.ExecuteCommand<bool>(
                    @"SELECT AutoCustNo
                               FROM OrdersDf D
                               WHERE OrderPrefix = 'SO' ");
            }
        }
        public string TaxNumber
        {
            get { return GetField<string>("cTaxNumber"); }
            set { SetField("cTaxNumber", value); }
        }
        public string AccountName
        {
            get { return GetField<String>("cAccountName"); }
            set { SetField("cAccountName", value); }
        }

        #endregion

        #region Detail

        public List<OrderDetail> Detail;

        #endregion

        public void Save()
        {
            // An unset AccountID makes Customer null, which stops the save before anything is
            // written.
            if (Customer == null)
            {
                throw new Exception("Order account not specified.");
            }

            // Blank header names and tax numbers are copied from the customer record; values
            // already set are kept.
            if (this.AccountName.Trim() == String.Empty)
            {
                this.AccountName = this.Customer.Description;
            }

            if (this.TaxNumber.Trim() == String.Empty)
            {
                this.TaxNumber = this.Customer.TaxNumber;
            }



            // AutoIndex 0 means the header has never been stored. Only then are the extra defaults
            // and the automatic number applied, so saving a loaded order again keeps its number.
            bool autoNumbered = false;
            if (Id == 0)  //new order
            {
                SetField("GrvSplitFixedCost", 0);
                SetField("bUseFixedPrices", 0);
                SetField("iProspectID", 0);
                SetField("iOpportunityID", 0);
                SetField("InvTotRounding", 0);
                SetField("OrdTotRounding", 0);
                SetField("fInvTotForeignRounding", 0);
                SetField("fOrdTotForeignRounding", 0);
                SetField("bInvRounding", 0);
                SetField("iInvSettlementTermsID", 0);
                SetField("iOrderCancelReasonID", 0);
                SetField("iLinkedDocID", 0);
                SetField("bLinkedTemplate", 0);
                SetField("InvTotInclExRounding", 0);
                SetField("OrdTotInclExRounding", 0);
                SetField("fInvTotInclForeignExRounding", 0);
                SetField("fOrdTotInclForeignExRounding", 0);
                SetField("iEUNoTCID", 0);
                SetField("iPOAuthStatus", 0);
                SetField("iPOIncidentID", 0);
                SetField("iDocEmailed", 0);
                SetField("bTaxPerLine", 0);
                SetField("iInsuranceState", 0);
                SetField("fExcessExclusive", 0);
                SetField("fExcessTax", 0);
                SetField("fExcessInclusive", 0);
                SetField("fAddChargeExclusive", 0);
                SetField("fAddChargeTax", 0);
                SetField("fAddChargeInclusive", 0);
                SetField("fAddChargeExclusiveForeign", 0);
                SetField("fAddChargeTaxForeign", 0);
                SetField("fAddChargeInclusiveForeign", 0);
                SetField("fOrdAddChargeExclusive", 0);
                SetField("fOrdAddChargeTax", 0);
                SetField("fOrdAddChargeInclusive", 0);
                SetField("fOrdAddChargeExclusiveForeign", 0);
                SetField("fOrdAddChargeTaxForeign", 0);
                SetField("fOrdAddChargeInclusiveForeign", 0);
                SetField("iInvoiceSplitDocID", 0);
                SetField("bIsDCOrder", 0);
                SetField("bTaxPerLine", 1);

                if (this.UseAutoOrderNumbering)
                {
                    OrderNum = orderDefaults.NextOrderNumber;
                    autoNumbered = true;
                }
            }

            //Save Header
            SaveToDB("InvNum", "AutoIndex");

            //Update details
            int count = 0;
            // The header is written before this loop, so each line is saved after its parent row.
            // Lines are renumbered from 1 in list order on every save: three lines get LineID 1, 2
            // and 3 even if earlier numbers had gaps.
            foreach (OrderDetail item in this.Detail)
            {
                count++;
                item.Parent = this;
                item.LineID = count;
                item.Save(null);
            }

            // Advances the counter only when this save took an automatic number.
            if (autoNumbered) orderDefaults.UpdateNextOrderNum();
        }
    }
}
