namespace Document_Import
{
    public partial class frmMain : DevExpress.XtraEditors.XtraForm
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            DocumentType = new DevExpress.XtraGrid.Columns.GridColumn();
            DocumentState = new DevExpress.XtraGrid.Columns.GridColumn();
            GenerateDocumentNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            DocumentNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            AccountCode = new DevExpress.XtraGrid.Columns.GridColumn();
            gridControl1 = new DevExpress.XtraGrid.GridControl();
            gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            Branch = new DevExpress.XtraGrid.Columns.GridColumn();
            LineNo = new DevExpress.XtraGrid.Columns.GridColumn();
            DocTypeDesc = new DevExpress.XtraGrid.Columns.GridColumn();
            AccountName = new DevExpress.XtraGrid.Columns.GridColumn();
            Description = new DevExpress.XtraGrid.Columns.GridColumn();
            DocumentDate = new DevExpress.XtraGrid.Columns.GridColumn();
            TaxInclusive = new DevExpress.XtraGrid.Columns.GridColumn();
            AddressLine1 = new DevExpress.XtraGrid.Columns.GridColumn();
            AddressLine2 = new DevExpress.XtraGrid.Columns.GridColumn();
            AddressLine3 = new DevExpress.XtraGrid.Columns.GridColumn();
            AddressLine4 = new DevExpress.XtraGrid.Columns.GridColumn();
            AddressLine5 = new DevExpress.XtraGrid.Columns.GridColumn();
            AddressLine6 = new DevExpress.XtraGrid.Columns.GridColumn();
            PostalAddressLine1 = new DevExpress.XtraGrid.Columns.GridColumn();
            PostalAddressLine2 = new DevExpress.XtraGrid.Columns.GridColumn();
            PostalAddressLine3 = new DevExpress.XtraGrid.Columns.GridColumn();
            PostalAddressLine4 = new DevExpress.XtraGrid.Columns.GridColumn();
            PostalAddressLine5 = new DevExpress.XtraGrid.Columns.GridColumn();
            PostalAddressLine6 = new DevExpress.XtraGrid.Columns.GridColumn();
            SalesRepCode = new DevExpress.XtraGrid.Columns.GridColumn();
            ProjectCode = new DevExpress.XtraGrid.Columns.GridColumn();
            OrderNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            ExternalOrderNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            DocumentTotalExcl = new DevExpress.XtraGrid.Columns.GridColumn();
            DocumentTotalTax = new DevExpress.XtraGrid.Columns.GridColumn();
            DocumentTotalIncl = new DevExpress.XtraGrid.Columns.GridColumn();
            TaxNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            WarehouseCode = new DevExpress.XtraGrid.Columns.GridColumn();
            ItemCode = new DevExpress.XtraGrid.Columns.GridColumn();
            ItemDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            Quantity = new DevExpress.XtraGrid.Columns.GridColumn();
            UnitPriceExclDisc = new DevExpress.XtraGrid.Columns.GridColumn();
            LineDiscountPercent = new DevExpress.XtraGrid.Columns.GridColumn();
            TaxRateCode = new DevExpress.XtraGrid.Columns.GridColumn();
            JobCode = new DevExpress.XtraGrid.Columns.GridColumn();
            LineNote = new DevExpress.XtraGrid.Columns.GridColumn();
            UnitCost = new DevExpress.XtraGrid.Columns.GridColumn();
            UserDefinedFields = new DevExpress.XtraGrid.Columns.GridColumn();
            Module = new DevExpress.XtraGrid.Columns.GridColumn();
            LotNo = new DevExpress.XtraGrid.Columns.GridColumn();
            SerialNumbers = new DevExpress.XtraGrid.Columns.GridColumn();
            LineUDFs = new DevExpress.XtraGrid.Columns.GridColumn();
            ExchangeRate = new DevExpress.XtraGrid.Columns.GridColumn();
            ForeignUnitCost = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn9 = new DevExpress.XtraGrid.Columns.GridColumn();
            barManager1 = new DevExpress.XtraBars.BarManager(components);
            bar1 = new DevExpress.XtraBars.Bar();
            bbiReloadFile = new DevExpress.XtraBars.BarButtonItem();
            cmdImport = new DevExpress.XtraBars.BarButtonItem();
            bbiBeginScheduledRun = new DevExpress.XtraBars.BarButtonItem();
            bar2 = new DevExpress.XtraBars.Bar();
            barSubItem3 = new DevExpress.XtraBars.BarSubItem();
            barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            bbiScheduleImports = new DevExpress.XtraBars.BarButtonItem();
            barButtonItem9 = new DevExpress.XtraBars.BarButtonItem();
            barButtonItem10 = new DevExpress.XtraBars.BarButtonItem();
            barSubItem4 = new DevExpress.XtraBars.BarSubItem();
            barButtonItem11 = new DevExpress.XtraBars.BarButtonItem();
            bbiFileSpecification = new DevExpress.XtraBars.BarButtonItem();
            barProgress = new DevExpress.XtraBars.Bar();
            barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            barSubItem2 = new DevExpress.XtraBars.BarSubItem();
            barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
            barButtonItem6 = new DevExpress.XtraBars.BarButtonItem();
            barButtonItem7 = new DevExpress.XtraBars.BarButtonItem();
            bbiBestFitColumns = new DevExpress.XtraBars.BarButtonItem();
            bbiPatchNotes = new DevExpress.XtraBars.BarButtonItem();
            repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            repositoryItemTextEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            repositoryItemTextEdit4 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            repositoryItemTextEdit5 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            txtDemonstration = new System.Windows.Forms.TextBox();
            statusStrip1 = new System.Windows.Forms.StatusStrip();
            toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripBranch = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripStatusLabel5 = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripStatusLabel6 = new System.Windows.Forms.ToolStripStatusLabel();
            panel1 = new System.Windows.Forms.Panel();
            label2 = new System.Windows.Forms.Label();
            txtRightOF = new System.Windows.Forms.TextBox();
            txtLeftOF = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            panel2 = new System.Windows.Forms.Panel();
            label3 = new System.Windows.Forms.Label();
            txtLineRightOF = new System.Windows.Forms.TextBox();
            txtLineLeftOF = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            progressBar1 = new System.Windows.Forms.ProgressBar();
            txtProgress = new System.Windows.Forms.TextBox();
            txtLog = new System.Windows.Forms.RichTextBox();
            timer1 = new System.Windows.Forms.Timer(components);
            txtTime = new System.Windows.Forms.TextBox();
            groupControl2 = new DevExpress.XtraEditors.GroupControl();
            cmdRefreshLogHistory = new DevExpress.XtraEditors.SimpleButton();
            lstRunTimes = new System.Windows.Forms.ListBox();
            groupControl3 = new DevExpress.XtraEditors.GroupControl();
            grpScheduledImport = new DevExpress.XtraEditors.GroupControl();
            lblProgress = new System.Windows.Forms.Label();
            lblFileName = new System.Windows.Forms.Label();
            rtbProgressLog = new System.Windows.Forms.RichTextBox();
            ((System.ComponentModel.ISupportInitialize)repositoryItemCheckEdit1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barAndDockingController1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit4).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit5).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemProgressBar1).BeginInit();
            statusStrip1.SuspendLayout();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)groupControl2).BeginInit();
            groupControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)groupControl3).BeginInit();
            groupControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)grpScheduledImport).BeginInit();
            grpScheduledImport.SuspendLayout();
            SuspendLayout();
            // 
            // DocumentType
            // 
            DocumentType.Caption = "Document Type";
            DocumentType.FieldName = "0";
            DocumentType.Name = "DocumentType";
            DocumentType.Width = 85;
            // 
            // DocumentState
            // 
            DocumentState.Caption = "Document State";
            DocumentState.FieldName = "1";
            DocumentState.Name = "DocumentState";
            DocumentState.Visible = true;
            DocumentState.VisibleIndex = 3;
            DocumentState.Width = 87;
            // 
            // GenerateDocumentNumber
            // 
            GenerateDocumentNumber.AppearanceHeader.Options.UseTextOptions = true;
            GenerateDocumentNumber.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            GenerateDocumentNumber.Caption = "Generate";
            GenerateDocumentNumber.ColumnEdit = repositoryItemCheckEdit1;
            GenerateDocumentNumber.FieldName = "2";
            GenerateDocumentNumber.MaxWidth = 75;
            GenerateDocumentNumber.MinWidth = 75;
            GenerateDocumentNumber.Name = "GenerateDocumentNumber";
            GenerateDocumentNumber.OptionsColumn.AllowSize = false;
            GenerateDocumentNumber.Visible = true;
            GenerateDocumentNumber.VisibleIndex = 4;
            // 
            // repositoryItemCheckEdit1
            // 
            repositoryItemCheckEdit1.AutoHeight = false;
            repositoryItemCheckEdit1.Caption = "Check";
            repositoryItemCheckEdit1.LookAndFeel.UseDefaultLookAndFeel = false;
            repositoryItemCheckEdit1.LookAndFeel.UseWindowsXPTheme = true;
            repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            repositoryItemCheckEdit1.ValueChecked = "1";
            repositoryItemCheckEdit1.ValueGrayed = "";
            repositoryItemCheckEdit1.ValueUnchecked = "0";
            // 
            // DocumentNumber
            // 
            DocumentNumber.Caption = "Document Number";
            DocumentNumber.FieldName = "3";
            DocumentNumber.Name = "DocumentNumber";
            DocumentNumber.Visible = true;
            DocumentNumber.VisibleIndex = 5;
            DocumentNumber.Width = 98;
            // 
            // AccountCode
            // 
            AccountCode.Caption = "Account Code";
            AccountCode.FieldName = "4";
            AccountCode.Name = "AccountCode";
            AccountCode.Visible = true;
            AccountCode.VisibleIndex = 6;
            AccountCode.Width = 77;
            // 
            // gridControl1
            // 
            gridControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            gridControl1.Location = new System.Drawing.Point(0, 51);
            gridControl1.MainView = gridView1;
            gridControl1.Name = "gridControl1";
            gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemCheckEdit1 });
            gridControl1.Size = new System.Drawing.Size(822, 309);
            gridControl1.TabIndex = 0;
            gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridView1 });
            // 
            // gridView1
            // 
            gridView1.Appearance.GroupPanel.BackColor = System.Drawing.Color.Silver;
            gridView1.Appearance.GroupPanel.BackColor2 = System.Drawing.Color.Silver;
            gridView1.Appearance.GroupPanel.Options.UseBackColor = true;
            gridView1.Appearance.HorzLine.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            gridView1.Appearance.HorzLine.ForeColor = System.Drawing.Color.FromArgb(224, 224, 224);
            gridView1.Appearance.HorzLine.Options.UseBackColor = true;
            gridView1.Appearance.HorzLine.Options.UseForeColor = true;
            gridView1.Appearance.VertLine.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            gridView1.Appearance.VertLine.ForeColor = System.Drawing.Color.FromArgb(224, 224, 224);
            gridView1.Appearance.VertLine.Options.UseBackColor = true;
            gridView1.Appearance.VertLine.Options.UseForeColor = true;
            gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { Branch, LineNo, DocumentType, DocTypeDesc, DocumentState, GenerateDocumentNumber, DocumentNumber, AccountCode, AccountName, Description, DocumentDate, TaxInclusive, AddressLine1, AddressLine2, AddressLine3, AddressLine4, AddressLine5, AddressLine6, PostalAddressLine1, PostalAddressLine2, PostalAddressLine3, PostalAddressLine4, PostalAddressLine5, PostalAddressLine6, SalesRepCode, ProjectCode, OrderNumber, ExternalOrderNumber, DocumentTotalExcl, DocumentTotalTax, DocumentTotalIncl, TaxNumber, WarehouseCode, ItemCode, ItemDescription, Quantity, UnitPriceExclDisc, LineDiscountPercent, TaxRateCode, JobCode, LineNote, UnitCost, UserDefinedFields, Module, LotNo, SerialNumbers, LineUDFs, ExchangeRate, ForeignUnitCost, gridColumn1, gridColumn2, gridColumn3, gridColumn4, gridColumn5, gridColumn6, gridColumn7, gridColumn8, gridColumn9 });
            gridView1.GridControl = gridControl1;
            gridView1.Name = "gridView1";
            gridView1.OptionsBehavior.Editable = false;
            gridView1.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
            gridView1.OptionsView.AllowHtmlDrawGroups = false;
            gridView1.OptionsView.ColumnAutoWidth = false;
            gridView1.OptionsView.ShowDetailButtons = false;
            gridView1.OptionsView.ShowGroupPanel = false;
            gridView1.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
            gridView1.OptionsView.ShowIndicator = false;
            gridView1.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
            gridView1.PaintStyleName = "WindowsXP";
            // 
            // Branch
            // 
            Branch.AppearanceCell.BackColor = System.Drawing.Color.LightGray;
            Branch.AppearanceCell.BackColor2 = System.Drawing.Color.LightGray;
            Branch.AppearanceCell.Options.UseBackColor = true;
            Branch.Caption = "Branch";
            Branch.FieldName = "Branch";
            Branch.Name = "Branch";
            Branch.OptionsColumn.AllowEdit = false;
            Branch.OptionsColumn.AllowFocus = false;
            Branch.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            Branch.Visible = true;
            Branch.VisibleIndex = 0;
            // 
            // LineNo
            // 
            LineNo.AppearanceCell.BackColor = System.Drawing.Color.LightGray;
            LineNo.AppearanceCell.BackColor2 = System.Drawing.Color.LightGray;
            LineNo.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            LineNo.AppearanceCell.Options.UseBackColor = true;
            LineNo.AppearanceCell.Options.UseFont = true;
            LineNo.Caption = "Line";
            LineNo.Name = "LineNo";
            LineNo.OptionsColumn.AllowEdit = false;
            LineNo.OptionsColumn.ReadOnly = true;
            LineNo.Visible = true;
            LineNo.VisibleIndex = 1;
            LineNo.Width = 41;
            // 
            // DocTypeDesc
            // 
            DocTypeDesc.Caption = "Type";
            DocTypeDesc.FieldName = "DocTypeDesc";
            DocTypeDesc.MaxWidth = 100;
            DocTypeDesc.MinWidth = 100;
            DocTypeDesc.Name = "DocTypeDesc";
            DocTypeDesc.OptionsColumn.AllowSize = false;
            DocTypeDesc.Visible = true;
            DocTypeDesc.VisibleIndex = 2;
            DocTypeDesc.Width = 100;
            // 
            // AccountName
            // 
            AccountName.Caption = "Account Name";
            AccountName.FieldName = "5";
            AccountName.Name = "AccountName";
            AccountName.Visible = true;
            AccountName.VisibleIndex = 7;
            AccountName.Width = 79;
            // 
            // Description
            // 
            Description.Caption = "Description";
            Description.FieldName = "6";
            Description.Name = "Description";
            Description.Visible = true;
            Description.VisibleIndex = 8;
            Description.Width = 63;
            // 
            // DocumentDate
            // 
            DocumentDate.Caption = "Document Date";
            DocumentDate.FieldName = "7";
            DocumentDate.Name = "DocumentDate";
            DocumentDate.Visible = true;
            DocumentDate.VisibleIndex = 9;
            DocumentDate.Width = 84;
            // 
            // TaxInclusive
            // 
            TaxInclusive.Caption = "Tax Inclusive";
            TaxInclusive.FieldName = "8";
            TaxInclusive.Name = "TaxInclusive";
            TaxInclusive.Visible = true;
            TaxInclusive.VisibleIndex = 10;
            TaxInclusive.Width = 73;
            // 
            // AddressLine1
            // 
            AddressLine1.Caption = "Address Line 1";
            AddressLine1.FieldName = "9";
            AddressLine1.Name = "AddressLine1";
            AddressLine1.Visible = true;
            AddressLine1.VisibleIndex = 11;
            AddressLine1.Width = 80;
            // 
            // AddressLine2
            // 
            AddressLine2.Caption = "Address Line 2";
            AddressLine2.FieldName = "10";
            AddressLine2.Name = "AddressLine2";
            AddressLine2.Visible = true;
            AddressLine2.VisibleIndex = 12;
            AddressLine2.Width = 80;
            // 
            // AddressLine3
            // 
            AddressLine3.Caption = "Address Line 3";
            AddressLine3.FieldName = "11";
            AddressLine3.Name = "AddressLine3";
            AddressLine3.Visible = true;
            AddressLine3.VisibleIndex = 13;
            AddressLine3.Width = 80;
            // 
            // AddressLine4
            // 
            AddressLine4.Caption = "Address Line 4";
            AddressLine4.FieldName = "12";
            AddressLine4.Name = "AddressLine4";
            AddressLine4.Visible = true;
            AddressLine4.VisibleIndex = 14;
            // 
            // AddressLine5
            // 
            AddressLine5.Caption = "Address Line 5";
            AddressLine5.FieldName = "13";
            AddressLine5.Name = "AddressLine5";
            AddressLine5.Visible = true;
            AddressLine5.VisibleIndex = 15;
            AddressLine5.Width = 80;
            // 
            // AddressLine6
            // 
            AddressLine6.Caption = "Address Line 6";
            AddressLine6.FieldName = "14";
            AddressLine6.Name = "AddressLine6";
            AddressLine6.Visible = true;
            AddressLine6.VisibleIndex = 16;
            AddressLine6.Width = 80;
            // 
            // PostalAddressLine1
            // 
            PostalAddressLine1.Caption = "Postal Address Line 1";
            PostalAddressLine1.FieldName = "15";
            PostalAddressLine1.Name = "PostalAddressLine1";
            PostalAddressLine1.Visible = true;
            PostalAddressLine1.VisibleIndex = 17;
            PostalAddressLine1.Width = 112;
            // 
            // PostalAddressLine2
            // 
            PostalAddressLine2.Caption = "Postal Address Line 2";
            PostalAddressLine2.FieldName = "16";
            PostalAddressLine2.Name = "PostalAddressLine2";
            PostalAddressLine2.Visible = true;
            PostalAddressLine2.VisibleIndex = 18;
            PostalAddressLine2.Width = 112;
            // 
            // PostalAddressLine3
            // 
            PostalAddressLine3.Caption = "Postal Address Line 3";
            PostalAddressLine3.FieldName = "17";
            PostalAddressLine3.Name = "PostalAddressLine3";
            PostalAddressLine3.Visible = true;
            PostalAddressLine3.VisibleIndex = 19;
            PostalAddressLine3.Width = 112;
            // 
            // PostalAddressLine4
            // 
            PostalAddressLine4.Caption = "Postal Address Line 4";
            PostalAddressLine4.FieldName = "18";
            PostalAddressLine4.Name = "PostalAddressLine4";
            PostalAddressLine4.Visible = true;
            PostalAddressLine4.VisibleIndex = 20;
            PostalAddressLine4.Width = 112;
            // 
            // PostalAddressLine5
            // 
            PostalAddressLine5.Caption = "Postal Address Line 5";
            PostalAddressLine5.FieldName = "19";
            PostalAddressLine5.Name = "PostalAddressLine5";
            PostalAddressLine5.Visible = true;
            PostalAddressLine5.VisibleIndex = 21;
            PostalAddressLine5.Width = 112;
            // 
            // PostalAddressLine6
            // 
            PostalAddressLine6.Caption = "Postal Address Line 6";
            PostalAddressLine6.FieldName = "20";
            PostalAddressLine6.Name = "PostalAddressLine6";
            PostalAddressLine6.Visible = true;
            PostalAddressLine6.VisibleIndex = 22;
            PostalAddressLine6.Width = 112;
            // 
            // SalesRepCode
            // 
            SalesRepCode.Caption = "Sales Rep Code";
            SalesRepCode.FieldName = "21";
            SalesRepCode.Name = "SalesRepCode";
            SalesRepCode.Visible = true;
            SalesRepCode.VisibleIndex = 23;
            SalesRepCode.Width = 85;
            // 
            // ProjectCode
            // 
            ProjectCode.Caption = "Project Code";
            ProjectCode.FieldName = "22";
            ProjectCode.Name = "ProjectCode";
            ProjectCode.Visible = true;
            ProjectCode.VisibleIndex = 24;
            ProjectCode.Width = 72;
            // 
            // OrderNumber
            // 
            OrderNumber.Caption = "Order Number";
            OrderNumber.FieldName = "23";
            OrderNumber.Name = "OrderNumber";
            OrderNumber.Visible = true;
            OrderNumber.VisibleIndex = 25;
            OrderNumber.Width = 78;
            // 
            // ExternalOrderNumber
            // 
            ExternalOrderNumber.Caption = "External Order Number";
            ExternalOrderNumber.FieldName = "24";
            ExternalOrderNumber.Name = "ExternalOrderNumber";
            ExternalOrderNumber.Visible = true;
            ExternalOrderNumber.VisibleIndex = 26;
            ExternalOrderNumber.Width = 121;
            // 
            // DocumentTotalExcl
            // 
            DocumentTotalExcl.Caption = "Document Total Excl";
            DocumentTotalExcl.FieldName = "25";
            DocumentTotalExcl.Name = "DocumentTotalExcl";
            DocumentTotalExcl.Visible = true;
            DocumentTotalExcl.VisibleIndex = 27;
            DocumentTotalExcl.Width = 107;
            // 
            // DocumentTotalTax
            // 
            DocumentTotalTax.Caption = "Document Total Tax";
            DocumentTotalTax.FieldName = "26";
            DocumentTotalTax.Name = "DocumentTotalTax";
            DocumentTotalTax.Visible = true;
            DocumentTotalTax.VisibleIndex = 28;
            DocumentTotalTax.Width = 106;
            // 
            // DocumentTotalIncl
            // 
            DocumentTotalIncl.Caption = "Document Total Incl";
            DocumentTotalIncl.FieldName = "27";
            DocumentTotalIncl.Name = "DocumentTotalIncl";
            DocumentTotalIncl.Visible = true;
            DocumentTotalIncl.VisibleIndex = 29;
            DocumentTotalIncl.Width = 105;
            // 
            // TaxNumber
            // 
            TaxNumber.Caption = "Tax Number";
            TaxNumber.FieldName = "28";
            TaxNumber.Name = "TaxNumber";
            TaxNumber.Visible = true;
            TaxNumber.VisibleIndex = 30;
            TaxNumber.Width = 68;
            // 
            // WarehouseCode
            // 
            WarehouseCode.Caption = "Warehouse Code";
            WarehouseCode.FieldName = "29";
            WarehouseCode.Name = "WarehouseCode";
            WarehouseCode.Visible = true;
            WarehouseCode.VisibleIndex = 31;
            WarehouseCode.Width = 93;
            // 
            // ItemCode
            // 
            ItemCode.Caption = "Item Code";
            ItemCode.FieldName = "30";
            ItemCode.Name = "ItemCode";
            ItemCode.Visible = true;
            ItemCode.VisibleIndex = 32;
            ItemCode.Width = 60;
            // 
            // ItemDescription
            // 
            ItemDescription.Caption = "Item Description";
            ItemDescription.FieldName = "31";
            ItemDescription.Name = "ItemDescription";
            ItemDescription.Visible = true;
            ItemDescription.VisibleIndex = 33;
            ItemDescription.Width = 88;
            // 
            // Quantity
            // 
            Quantity.Caption = "Quantity";
            Quantity.FieldName = "32";
            Quantity.Name = "Quantity";
            Quantity.Visible = true;
            Quantity.VisibleIndex = 34;
            Quantity.Width = 52;
            // 
            // UnitPriceExclDisc
            // 
            UnitPriceExclDisc.Caption = "Unit Selling Price";
            UnitPriceExclDisc.FieldName = "33";
            UnitPriceExclDisc.Name = "UnitPriceExclDisc";
            UnitPriceExclDisc.Visible = true;
            UnitPriceExclDisc.VisibleIndex = 35;
            UnitPriceExclDisc.Width = 147;
            // 
            // LineDiscountPercent
            // 
            LineDiscountPercent.Caption = "Line Discount Percent";
            LineDiscountPercent.FieldName = "34";
            LineDiscountPercent.Name = "LineDiscountPercent";
            LineDiscountPercent.Visible = true;
            LineDiscountPercent.VisibleIndex = 36;
            LineDiscountPercent.Width = 113;
            // 
            // TaxRateCode
            // 
            TaxRateCode.Caption = "Tax Rate Code";
            TaxRateCode.FieldName = "35";
            TaxRateCode.Name = "TaxRateCode";
            TaxRateCode.Visible = true;
            TaxRateCode.VisibleIndex = 37;
            TaxRateCode.Width = 82;
            // 
            // JobCode
            // 
            JobCode.Caption = "Job Code";
            JobCode.FieldName = "36";
            JobCode.Name = "JobCode";
            JobCode.Visible = true;
            JobCode.VisibleIndex = 38;
            JobCode.Width = 55;
            // 
            // LineNote
            // 
            LineNote.Caption = "Line Note";
            LineNote.FieldName = "37";
            LineNote.Name = "LineNote";
            LineNote.Visible = true;
            LineNote.VisibleIndex = 39;
            LineNote.Width = 55;
            // 
            // UnitCost
            // 
            UnitCost.Caption = "Unit Cost Price";
            UnitCost.FieldName = "38";
            UnitCost.Name = "UnitCost";
            UnitCost.Visible = true;
            UnitCost.VisibleIndex = 40;
            UnitCost.Width = 54;
            // 
            // UserDefinedFields
            // 
            UserDefinedFields.Caption = "User Defined Fields";
            UserDefinedFields.FieldName = "39";
            UserDefinedFields.Name = "UserDefinedFields";
            UserDefinedFields.Visible = true;
            UserDefinedFields.VisibleIndex = 41;
            UserDefinedFields.Width = 102;
            // 
            // Module
            // 
            Module.Caption = "Module";
            Module.FieldName = "40";
            Module.Name = "Module";
            Module.Visible = true;
            Module.VisibleIndex = 42;
            Module.Width = 44;
            // 
            // LotNo
            // 
            LotNo.Caption = "LotNo";
            LotNo.FieldName = "41";
            LotNo.Name = "LotNo";
            LotNo.Visible = true;
            LotNo.VisibleIndex = 43;
            LotNo.Width = 38;
            // 
            // SerialNumbers
            // 
            SerialNumbers.Caption = "Serial Numbers";
            SerialNumbers.FieldName = "42";
            SerialNumbers.Name = "SerialNumbers";
            SerialNumbers.Visible = true;
            SerialNumbers.VisibleIndex = 44;
            // 
            // LineUDFs
            // 
            LineUDFs.Caption = "Line UDFs";
            LineUDFs.FieldName = "43";
            LineUDFs.Name = "LineUDFs";
            LineUDFs.Visible = true;
            LineUDFs.VisibleIndex = 45;
            // 
            // ExchangeRate
            // 
            ExchangeRate.AppearanceCell.Options.UseTextOptions = true;
            ExchangeRate.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            ExchangeRate.Caption = "Exchange Rate";
            ExchangeRate.FieldName = "45";
            ExchangeRate.Name = "ExchangeRate";
            ExchangeRate.Visible = true;
            ExchangeRate.VisibleIndex = 46;
            // 
            // ForeignUnitCost
            // 
            ForeignUnitCost.AppearanceCell.Options.UseTextOptions = true;
            ForeignUnitCost.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            ForeignUnitCost.Caption = "Foreign Unit Cost";
            ForeignUnitCost.FieldName = "46";
            ForeignUnitCost.Name = "ForeignUnitCost";
            ForeignUnitCost.Visible = true;
            ForeignUnitCost.VisibleIndex = 47;
            // 
            // gridColumn1
            // 
            gridColumn1.Caption = "Requested By";
            gridColumn1.FieldName = "47";
            gridColumn1.Name = "gridColumn1";
            gridColumn1.Visible = true;
            gridColumn1.VisibleIndex = 48;
            // 
            // gridColumn2
            // 
            gridColumn2.Caption = "Incident Type";
            gridColumn2.FieldName = "48";
            gridColumn2.Name = "gridColumn2";
            gridColumn2.Visible = true;
            gridColumn2.VisibleIndex = 49;
            // 
            // gridColumn3
            // 
            gridColumn3.Caption = "Escalation Group";
            gridColumn3.FieldName = "49";
            gridColumn3.Name = "gridColumn3";
            gridColumn3.Visible = true;
            gridColumn3.VisibleIndex = 50;
            // 
            // gridColumn4
            // 
            gridColumn4.Caption = "Agent";
            gridColumn4.FieldName = "50";
            gridColumn4.Name = "gridColumn4";
            gridColumn4.Visible = true;
            gridColumn4.VisibleIndex = 51;
            // 
            // gridColumn5
            // 
            gridColumn5.Caption = "Order Status";
            gridColumn5.FieldName = "51";
            gridColumn5.Name = "gridColumn5";
            gridColumn5.Visible = true;
            gridColumn5.VisibleIndex = 52;
            // 
            // gridColumn6
            // 
            gridColumn6.Caption = "Supplier Invoice No";
            gridColumn6.FieldName = "Supplier Invoice No";
            gridColumn6.Name = "gridColumn6";
            gridColumn6.Visible = true;
            gridColumn6.VisibleIndex = 53;
            // 
            // gridColumn7
            // 
            gridColumn7.Caption = "Line Rep Code";
            gridColumn7.FieldName = "Line Rep Code";
            gridColumn7.Name = "gridColumn7";
            gridColumn7.Visible = true;
            gridColumn7.VisibleIndex = 54;
            // 
            // gridColumn8
            // 
            gridColumn8.Caption = "Line Project Code";
            gridColumn8.FieldName = "Line Project Code";
            gridColumn8.Name = "gridColumn8";
            gridColumn8.Visible = true;
            gridColumn8.VisibleIndex = 55;
            // 
            // gridColumn9
            // 
            gridColumn9.Caption = "cReference2";
            gridColumn9.FieldName = "cReference2";
            gridColumn9.Name = "gridColumn9";
            gridColumn9.Visible = true;
            gridColumn9.VisibleIndex = 56;
            // 
            // barManager1
            // 
            barManager1.AllowCustomization = false;
            barManager1.AllowQuickCustomization = false;
            barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] { bar1, bar2, barProgress });
            barManager1.Controller = barAndDockingController1;
            barManager1.DockControls.Add(barDockControlTop);
            barManager1.DockControls.Add(barDockControlBottom);
            barManager1.DockControls.Add(barDockControlLeft);
            barManager1.DockControls.Add(barDockControlRight);
            barManager1.Form = this;
            barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] { barSubItem2, barButtonItem1, barButtonItem2, barButtonItem3, barButtonItem4, barButtonItem6, cmdImport, barButtonItem7, barSubItem3, barButtonItem9, barButtonItem10, barSubItem4, barButtonItem11, bbiReloadFile, bbiBestFitColumns, bbiFileSpecification, bbiScheduleImports, bbiBeginScheduledRun, bbiPatchNotes });
            barManager1.MainMenu = bar2;
            barManager1.MaxItemId = 34;
            barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemTextEdit1, repositoryItemTextEdit2, repositoryItemTextEdit3, repositoryItemTextEdit4, repositoryItemTextEdit5, repositoryItemProgressBar1 });
            // 
            // bar1
            // 
            bar1.BarName = "Tools";
            bar1.DockCol = 0;
            bar1.DockRow = 1;
            bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, bbiReloadFile, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph), new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, cmdImport, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph), new DevExpress.XtraBars.LinkPersistInfo(bbiBeginScheduledRun, true) });
            bar1.OptionsBar.AllowQuickCustomization = false;
            bar1.OptionsBar.DisableClose = true;
            bar1.OptionsBar.DisableCustomization = true;
            bar1.OptionsBar.DrawDragBorder = false;
            bar1.Text = "Tools";
            // 
            // bbiReloadFile
            // 
            bbiReloadFile.Caption = "Reload File";
            bbiReloadFile.Enabled = false;
            bbiReloadFile.Id = 27;
            bbiReloadFile.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("bbiReloadFile.ImageOptions.Image");
            bbiReloadFile.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("bbiReloadFile.ImageOptions.LargeImage");
            bbiReloadFile.Name = "bbiReloadFile";
            bbiReloadFile.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(bbiReloadFile_ItemClick);
            // 
            // cmdImport
            // 
            cmdImport.Caption = "Import Documents";
            cmdImport.Enabled = false;
            cmdImport.Id = 10;
            cmdImport.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("cmdImport.ImageOptions.Image");
            cmdImport.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("cmdImport.ImageOptions.LargeImage");
            cmdImport.Name = "cmdImport";
            cmdImport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(bbiImportDocuments);
            // 
            // bbiBeginScheduledRun
            // 
            bbiBeginScheduledRun.Caption = "Begin Scheduled Run";
            bbiBeginScheduledRun.Id = 32;
            bbiBeginScheduledRun.Name = "bbiBeginScheduledRun";
            bbiBeginScheduledRun.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            bbiBeginScheduledRun.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(bbiBeginScheduledRun_ItemClick);
            // 
            // bar2
            // 
            bar2.BarName = "Main menu";
            bar2.DockCol = 0;
            bar2.DockRow = 0;
            bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(barSubItem3), new DevExpress.XtraBars.LinkPersistInfo(barSubItem4) });
            bar2.OptionsBar.AllowQuickCustomization = false;
            bar2.OptionsBar.DisableClose = true;
            bar2.OptionsBar.DisableCustomization = true;
            bar2.OptionsBar.DrawDragBorder = false;
            bar2.OptionsBar.MultiLine = true;
            bar2.OptionsBar.UseWholeRow = true;
            bar2.Text = "Main menu";
            // 
            // barSubItem3
            // 
            barSubItem3.Caption = "&File";
            barSubItem3.Id = 12;
            barSubItem3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, barButtonItem3, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph), new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, bbiScheduleImports, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph), new DevExpress.XtraBars.LinkPersistInfo(barButtonItem9, true), new DevExpress.XtraBars.LinkPersistInfo(barButtonItem10) });
            barSubItem3.Name = "barSubItem3";
            // 
            // barButtonItem3
            // 
            barButtonItem3.Caption = "&Open File...";
            barButtonItem3.Id = 5;
            barButtonItem3.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("barButtonItem3.ImageOptions.Image");
            barButtonItem3.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("barButtonItem3.ImageOptions.LargeImage");
            barButtonItem3.Name = "barButtonItem3";
            barButtonItem3.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barButtonItem3_ItemClick);
            // 
            // bbiScheduleImports
            // 
            bbiScheduleImports.Caption = "Schedule Imports...";
            bbiScheduleImports.Id = 31;
            bbiScheduleImports.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("bbiScheduleImports.ImageOptions.Image");
            bbiScheduleImports.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("bbiScheduleImports.ImageOptions.LargeImage");
            bbiScheduleImports.Name = "bbiScheduleImports";
            bbiScheduleImports.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(bbiScheduleImports_ItemClick);
            // 
            // barButtonItem9
            // 
            barButtonItem9.Caption = "&Register";
            barButtonItem9.Id = 13;
            barButtonItem9.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("barButtonItem9.ImageOptions.Image");
            barButtonItem9.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("barButtonItem9.ImageOptions.LargeImage");
            barButtonItem9.Name = "barButtonItem9";
            barButtonItem9.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barButtonItem9_ItemClick);
            // 
            // barButtonItem10
            // 
            barButtonItem10.Caption = "E&xit";
            barButtonItem10.Id = 14;
            barButtonItem10.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("barButtonItem10.ImageOptions.Image");
            barButtonItem10.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("barButtonItem10.ImageOptions.LargeImage");
            barButtonItem10.Name = "barButtonItem10";
            barButtonItem10.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barButtonItem10_ItemClick);
            // 
            // barSubItem4
            // 
            barSubItem4.Caption = "&Help";
            barSubItem4.Id = 15;
            barSubItem4.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(barButtonItem11), new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, bbiFileSpecification, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph) });
            barSubItem4.Name = "barSubItem4";
            // 
            // barButtonItem11
            // 
            barButtonItem11.Caption = "&About";
            barButtonItem11.Id = 16;
            barButtonItem11.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("barButtonItem11.ImageOptions.Image");
            barButtonItem11.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("barButtonItem11.ImageOptions.LargeImage");
            barButtonItem11.Name = "barButtonItem11";
            barButtonItem11.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barButtonItem11_ItemClick);
            // 
            // bbiFileSpecification
            // 
            bbiFileSpecification.Caption = "File Specification";
            bbiFileSpecification.Id = 30;
            bbiFileSpecification.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("bbiFileSpecification.ImageOptions.Image");
            bbiFileSpecification.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("bbiFileSpecification.ImageOptions.LargeImage");
            bbiFileSpecification.Name = "bbiFileSpecification";
            bbiFileSpecification.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(bbiFileSpecification_ItemClick);
            // 
            // barProgress
            // 
            barProgress.BarName = "Progress Bar";
            barProgress.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            barProgress.DockCol = 1;
            barProgress.DockRow = 1;
            barProgress.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            barProgress.FloatSize = new System.Drawing.Size(46, 22);
            barProgress.OptionsBar.AllowQuickCustomization = false;
            barProgress.OptionsBar.DisableClose = true;
            barProgress.OptionsBar.DisableCustomization = true;
            barProgress.OptionsBar.DrawDragBorder = false;
            barProgress.OptionsBar.RotateWhenVertical = false;
            barProgress.Text = "Custom 3";
            barProgress.Offset = 768;
            // 
            // barAndDockingController1
            // 
            barAndDockingController1.PaintStyleName = "WindowsXP";
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            barDockControlTop.Location = new System.Drawing.Point(0, 0);
            barDockControlTop.Manager = barManager1;
            barDockControlTop.Size = new System.Drawing.Size(1042, 50);
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            barDockControlBottom.Location = new System.Drawing.Point(0, 646);
            barDockControlBottom.Manager = barManager1;
            barDockControlBottom.Size = new System.Drawing.Size(1042, 0);
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            barDockControlLeft.Location = new System.Drawing.Point(0, 50);
            barDockControlLeft.Manager = barManager1;
            barDockControlLeft.Size = new System.Drawing.Size(0, 596);
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            barDockControlRight.Location = new System.Drawing.Point(1042, 50);
            barDockControlRight.Manager = barManager1;
            barDockControlRight.Size = new System.Drawing.Size(0, 596);
            // 
            // barSubItem2
            // 
            barSubItem2.Caption = "&Documents";
            barSubItem2.Id = 2;
            barSubItem2.Name = "barSubItem2";
            // 
            // barButtonItem1
            // 
            barButtonItem1.Caption = "&Clear Documents...";
            barButtonItem1.Id = 3;
            barButtonItem1.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("barButtonItem1.ImageOptions.Image");
            barButtonItem1.Name = "barButtonItem1";
            // 
            // barButtonItem2
            // 
            barButtonItem2.Caption = "Validate Documents...";
            barButtonItem2.GroupIndex = 1;
            barButtonItem2.Id = 4;
            barButtonItem2.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("barButtonItem2.ImageOptions.Image");
            barButtonItem2.Name = "barButtonItem2";
            // 
            // barButtonItem4
            // 
            barButtonItem4.Id = 25;
            barButtonItem4.Name = "barButtonItem4";
            // 
            // barButtonItem6
            // 
            barButtonItem6.Caption = "Save";
            barButtonItem6.Id = 8;
            barButtonItem6.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("barButtonItem6.ImageOptions.Image");
            barButtonItem6.Name = "barButtonItem6";
            // 
            // barButtonItem7
            // 
            barButtonItem7.Caption = "File";
            barButtonItem7.Id = 11;
            barButtonItem7.Name = "barButtonItem7";
            // 
            // bbiBestFitColumns
            // 
            bbiBestFitColumns.Id = 29;
            bbiBestFitColumns.Name = "bbiBestFitColumns";
            // 
            // bbiPatchNotes
            // 
            bbiPatchNotes.Caption = "Patch Notes";
            bbiPatchNotes.Id = 33;
            bbiPatchNotes.Name = "bbiPatchNotes";
            // 
            // repositoryItemTextEdit1
            // 
            repositoryItemTextEdit1.AutoHeight = false;
            repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // repositoryItemTextEdit2
            // 
            repositoryItemTextEdit2.AutoHeight = false;
            repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
            // 
            // repositoryItemTextEdit3
            // 
            repositoryItemTextEdit3.AutoHeight = false;
            repositoryItemTextEdit3.Name = "repositoryItemTextEdit3";
            // 
            // repositoryItemTextEdit4
            // 
            repositoryItemTextEdit4.Appearance.BackColor = System.Drawing.Color.White;
            repositoryItemTextEdit4.Appearance.Options.UseBackColor = true;
            repositoryItemTextEdit4.AutoHeight = false;
            repositoryItemTextEdit4.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            repositoryItemTextEdit4.Name = "repositoryItemTextEdit4";
            repositoryItemTextEdit4.ReadOnly = true;
            // 
            // repositoryItemTextEdit5
            // 
            repositoryItemTextEdit5.Appearance.BackColor = System.Drawing.Color.White;
            repositoryItemTextEdit5.Appearance.Options.UseBackColor = true;
            repositoryItemTextEdit5.AutoHeight = false;
            repositoryItemTextEdit5.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            repositoryItemTextEdit5.Name = "repositoryItemTextEdit5";
            repositoryItemTextEdit5.ReadOnly = true;
            // 
            // repositoryItemProgressBar1
            // 
            repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
            // 
            // txtDemonstration
            // 
            txtDemonstration.Anchor = System.Windows.Forms.AnchorStyles.Top;
            txtDemonstration.BackColor = System.Drawing.Color.Red;
            txtDemonstration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            txtDemonstration.ForeColor = System.Drawing.Color.Yellow;
            txtDemonstration.Location = new System.Drawing.Point(350, 26);
            txtDemonstration.Name = "txtDemonstration";
            txtDemonstration.ReadOnly = true;
            txtDemonstration.Size = new System.Drawing.Size(310, 20);
            txtDemonstration.TabIndex = 999;
            txtDemonstration.Text = "Demonstation Mode - Only 10 Line Imports Supported";
            // 
            // statusStrip1
            // 
            statusStrip1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripStatusLabel1, toolStripBranch, toolStripStatusLabel2, toolStripStatusLabel3, toolStripStatusLabel4, toolStripStatusLabel5, toolStripStatusLabel6 });
            statusStrip1.Location = new System.Drawing.Point(0, 621);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            statusStrip1.Size = new System.Drawing.Size(1042, 25);
            statusStrip1.SizingGrip = false;
            statusStrip1.TabIndex = 21;
            statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            toolStripStatusLabel1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            toolStripStatusLabel1.Image = Properties.Resources.calander;
            toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            toolStripStatusLabel1.Size = new System.Drawing.Size(51, 20);
            toolStripStatusLabel1.Text = "Date";
            toolStripStatusLabel1.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            // 
            // toolStripBranch
            // 
            toolStripBranch.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            toolStripBranch.Image = Properties.Resources.Branch;
            toolStripBranch.Name = "toolStripBranch";
            toolStripBranch.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            toolStripBranch.Size = new System.Drawing.Size(63, 20);
            toolStripBranch.Text = "Branch";
            toolStripBranch.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            // 
            // toolStripStatusLabel2
            // 
            toolStripStatusLabel2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            toolStripStatusLabel2.Image = Properties.Resources.agent;
            toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            toolStripStatusLabel2.Size = new System.Drawing.Size(58, 20);
            toolStripStatusLabel2.Text = "Agent";
            toolStripStatusLabel2.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            // 
            // toolStripStatusLabel3
            // 
            toolStripStatusLabel3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            toolStripStatusLabel3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            toolStripStatusLabel3.Size = new System.Drawing.Size(98, 20);
            toolStripStatusLabel3.Text = "Company Name";
            // 
            // toolStripStatusLabel4
            // 
            toolStripStatusLabel4.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            toolStripStatusLabel4.Image = Properties.Resources.dbcommon;
            toolStripStatusLabel4.Name = "toolStripStatusLabel4";
            toolStripStatusLabel4.Size = new System.Drawing.Size(91, 20);
            toolStripStatusLabel4.Text = "Common DB";
            toolStripStatusLabel4.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            // 
            // toolStripStatusLabel5
            // 
            toolStripStatusLabel5.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            toolStripStatusLabel5.Image = Properties.Resources.db;
            toolStripStatusLabel5.Name = "toolStripStatusLabel5";
            toolStripStatusLabel5.RightToLeft = System.Windows.Forms.RightToLeft.No;
            toolStripStatusLabel5.Size = new System.Drawing.Size(77, 20);
            toolStripStatusLabel5.Text = "Server\\DB";
            // 
            // toolStripStatusLabel6
            // 
            toolStripStatusLabel6.ForeColor = System.Drawing.Color.Gray;
            toolStripStatusLabel6.Name = "toolStripStatusLabel6";
            toolStripStatusLabel6.RightToLeft = System.Windows.Forms.RightToLeft.No;
            toolStripStatusLabel6.Size = new System.Drawing.Size(589, 20);
            toolStripStatusLabel6.Spring = true;
            toolStripStatusLabel6.Text = "Developed by: Northwind Software (2006 - Present)";
            toolStripStatusLabel6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            panel1.Anchor = System.Windows.Forms.AnchorStyles.None;
            panel1.BackColor = System.Drawing.Color.FromArgb(245, 246, 247);
            panel1.Controls.Add(label2);
            panel1.Controls.Add(txtRightOF);
            panel1.Controls.Add(txtLeftOF);
            panel1.Controls.Add(label1);
            panel1.Location = new System.Drawing.Point(10, 29);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(196, 23);
            panel1.TabIndex = 43;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(119, 5);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(17, 13);
            label2.TabIndex = 3;
            label2.Text = "of";
            // 
            // txtRightOF
            // 
            txtRightOF.Enabled = false;
            txtRightOF.Location = new System.Drawing.Point(138, 2);
            txtRightOF.Name = "txtRightOF";
            txtRightOF.ReadOnly = true;
            txtRightOF.Size = new System.Drawing.Size(56, 21);
            txtRightOF.TabIndex = 2;
            txtRightOF.Text = "0";
            txtRightOF.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtLeftOF
            // 
            txtLeftOF.Enabled = false;
            txtLeftOF.Location = new System.Drawing.Point(60, 2);
            txtLeftOF.Name = "txtLeftOF";
            txtLeftOF.ReadOnly = true;
            txtLeftOF.Size = new System.Drawing.Size(56, 21);
            txtLeftOF.TabIndex = 1;
            txtLeftOF.Text = "0";
            txtLeftOF.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(3, 5);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(55, 13);
            label1.TabIndex = 0;
            label1.Text = "Document";
            // 
            // panel2
            // 
            panel2.Anchor = System.Windows.Forms.AnchorStyles.None;
            panel2.BackColor = System.Drawing.Color.FromArgb(245, 246, 247);
            panel2.Controls.Add(label3);
            panel2.Controls.Add(txtLineRightOF);
            panel2.Controls.Add(txtLineLeftOF);
            panel2.Controls.Add(label4);
            panel2.Location = new System.Drawing.Point(10, 58);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(196, 23);
            panel2.TabIndex = 44;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(118, 4);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(17, 13);
            label3.TabIndex = 3;
            label3.Text = "of";
            // 
            // txtLineRightOF
            // 
            txtLineRightOF.Enabled = false;
            txtLineRightOF.Location = new System.Drawing.Point(138, 1);
            txtLineRightOF.Name = "txtLineRightOF";
            txtLineRightOF.ReadOnly = true;
            txtLineRightOF.Size = new System.Drawing.Size(56, 21);
            txtLineRightOF.TabIndex = 2;
            txtLineRightOF.Text = "0";
            txtLineRightOF.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtLineLeftOF
            // 
            txtLineLeftOF.Enabled = false;
            txtLineLeftOF.Location = new System.Drawing.Point(60, 1);
            txtLineLeftOF.Name = "txtLineLeftOF";
            txtLineLeftOF.ReadOnly = true;
            txtLineLeftOF.Size = new System.Drawing.Size(56, 21);
            txtLineLeftOF.TabIndex = 1;
            txtLineLeftOF.Text = "0";
            txtLineLeftOF.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(3, 4);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(26, 13);
            label4.TabIndex = 0;
            label4.Text = "Line";
            // 
            // progressBar1
            // 
            progressBar1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            progressBar1.Location = new System.Drawing.Point(131, 364);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new System.Drawing.Size(689, 20);
            progressBar1.TabIndex = 49;
            // 
            // txtProgress
            // 
            txtProgress.BackColor = System.Drawing.Color.White;
            txtProgress.Enabled = false;
            txtProgress.ForeColor = System.Drawing.Color.Black;
            txtProgress.Location = new System.Drawing.Point(2, 364);
            txtProgress.Name = "txtProgress";
            txtProgress.Size = new System.Drawing.Size(128, 21);
            txtProgress.TabIndex = 64;
            txtProgress.Text = "Importing documents ...";
            // 
            // txtLog
            // 
            txtLog.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtLog.BackColor = System.Drawing.Color.White;
            txtLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            txtLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            txtLog.Location = new System.Drawing.Point(4, 388);
            txtLog.MaxLength = 5000;
            txtLog.Name = "txtLog";
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            txtLog.Size = new System.Drawing.Size(500, 231);
            txtLog.TabIndex = 69;
            txtLog.Text = "";
            txtLog.TextChanged += txtLog_TextChanged;
            // 
            // timer1
            // 
            timer1.Interval = 1000;
            timer1.Tick += new System.EventHandler(timer1_Tick);
            // 
            // txtTime
            // 
            txtTime.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            txtTime.BackColor = System.Drawing.SystemColors.Menu;
            txtTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            txtTime.Location = new System.Drawing.Point(941, 1);
            txtTime.Name = "txtTime";
            txtTime.Size = new System.Drawing.Size(100, 20);
            txtTime.TabIndex = 83;
            txtTime.Text = "00:00:00";
            txtTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            txtTime.Visible = false;
            txtTime.TextChanged += new System.EventHandler(txtTime_TextChanged);
            // 
            // groupControl2
            // 
            groupControl2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
            groupControl2.Controls.Add(cmdRefreshLogHistory);
            groupControl2.Controls.Add(lstRunTimes);
            groupControl2.Location = new System.Drawing.Point(823, 139);
            groupControl2.Name = "groupControl2";
            groupControl2.Size = new System.Drawing.Size(219, 478);
            groupControl2.TabIndex = 89;
            groupControl2.Text = "Log History...";
            // 
            // cmdRefreshLogHistory
            // 
            cmdRefreshLogHistory.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("cmdRefreshLogHistory.ImageOptions.Image");
            cmdRefreshLogHistory.Location = new System.Drawing.Point(149, 0);
            cmdRefreshLogHistory.Name = "cmdRefreshLogHistory";
            cmdRefreshLogHistory.Size = new System.Drawing.Size(68, 20);
            cmdRefreshLogHistory.TabIndex = 1;
            cmdRefreshLogHistory.Text = "Refresh";
            cmdRefreshLogHistory.Click += cmdRefreshLogHistory_Click;
            // 
            // lstRunTimes
            // 
            lstRunTimes.BackColor = System.Drawing.SystemColors.Control;
            lstRunTimes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            lstRunTimes.Dock = System.Windows.Forms.DockStyle.Fill;
            lstRunTimes.FormattingEnabled = true;
            lstRunTimes.Location = new System.Drawing.Point(2, 27);
            lstRunTimes.Name = "lstRunTimes";
            lstRunTimes.Size = new System.Drawing.Size(215, 449);
            lstRunTimes.TabIndex = 0;
            lstRunTimes.SelectedIndexChanged += lstRunTimes_SelectedIndexChanged;
            // 
            // groupControl3
            // 
            groupControl3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            groupControl3.Controls.Add(panel1);
            groupControl3.Controls.Add(panel2);
            groupControl3.Location = new System.Drawing.Point(822, 49);
            groupControl3.Name = "groupControl3";
            groupControl3.Size = new System.Drawing.Size(218, 87);
            groupControl3.TabIndex = 90;
            groupControl3.Text = "Import Progress";
            // 
            // grpScheduledImport
            // 
            grpScheduledImport.Anchor = System.Windows.Forms.AnchorStyles.None;
            grpScheduledImport.Controls.Add(lblProgress);
            grpScheduledImport.Controls.Add(lblFileName);
            grpScheduledImport.Location = new System.Drawing.Point(389, 226);
            grpScheduledImport.Name = "grpScheduledImport";
            grpScheduledImport.Size = new System.Drawing.Size(350, 88);
            grpScheduledImport.TabIndex = 95;
            grpScheduledImport.Text = "Scheduled Import Progress...";
            grpScheduledImport.Visible = false;
            // 
            // lblProgress
            // 
            lblProgress.AutoSize = true;
            lblProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblProgress.Location = new System.Drawing.Point(16, 58);
            lblProgress.Name = "lblProgress";
            lblProgress.Size = new System.Drawing.Size(112, 13);
            lblProgress.TabIndex = 1;
            lblProgress.Text = "Progress: {0} / {1}";
            // 
            // lblFileName
            // 
            lblFileName.AutoSize = true;
            lblFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblFileName.Location = new System.Drawing.Point(16, 34);
            lblFileName.Name = "lblFileName";
            lblFileName.Size = new System.Drawing.Size(108, 13);
            lblFileName.TabIndex = 0;
            lblFileName.Text = "Importing File: {0}";
            // 
            // rtbProgressLog
            // 
            rtbProgressLog.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            rtbProgressLog.BackColor = System.Drawing.Color.WhiteSmoke;
            rtbProgressLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            rtbProgressLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            rtbProgressLog.Location = new System.Drawing.Point(510, 387);
            rtbProgressLog.MaxLength = 5000;
            rtbProgressLog.Name = "rtbProgressLog";
            rtbProgressLog.ReadOnly = true;
            rtbProgressLog.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            rtbProgressLog.Size = new System.Drawing.Size(310, 231);
            rtbProgressLog.TabIndex = 1004;
            rtbProgressLog.Text = "";
            // 
            // frmMain
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1042, 646);
            Controls.Add(rtbProgressLog);
            Controls.Add(grpScheduledImport);
            Controls.Add(groupControl3);
            Controls.Add(groupControl2);
            Controls.Add(txtTime);
            Controls.Add(txtLog);
            Controls.Add(progressBar1);
            Controls.Add(statusStrip1);
            Controls.Add(txtDemonstration);
            Controls.Add(gridControl1);
            Controls.Add(txtProgress);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            IconOptions.Icon = (System.Drawing.Icon)resources.GetObject("frmMain.IconOptions.Icon");
            Name = "frmMain";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Document Import for Sage Evolution";
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
            Load += frmMain_Load;
            ((System.ComponentModel.ISupportInitialize)repositoryItemCheckEdit1).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager1).EndInit();
            ((System.ComponentModel.ISupportInitialize)barAndDockingController1).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit1).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit2).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit3).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit4).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit5).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemProgressBar1).EndInit();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)groupControl2).EndInit();
            groupControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)groupControl3).EndInit();
            groupControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)grpScheduledImport).EndInit();
            grpScheduledImport.ResumeLayout(false);
            grpScheduledImport.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
