// Stand-in for DevExpress.XtraGrid (GridControl, GridView, GridColumn and their events): the grid
// is a DataGridView over the DataTable's view, whose columns follow the GridView's columns. Row
// handles are row positions in that view; RowCellStyle and CustomDrawCell run as cells are drawn.
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : Panel, ISupportInitialize
    {
        object dataSource;
        BaseView mainView;
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AutoGenerateColumns = false,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            SelectionMode = DataGridViewSelectionMode.CellSelect,
        };

        public GridControl() { Controls.Add(Grid); }
        public DXCollection<RepositoryItem> RepositoryItems { get; } = new DXCollection<RepositoryItem>();
        public DXCollection<BaseView> ViewCollection { get; } = new DXCollection<BaseView>();
        public BaseView MainView { get => mainView; set { mainView = value; if (value != null) value.GridControl = this; } }
        public object DataSource { get => dataSource; set { dataSource = value; (mainView as GridView)?.Populate(); } }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class ColumnOptions
    {
        public bool AllowSize { get; set; } = true;
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool ReadOnly { get; set; }
        public DefaultBoolean AllowGroup { get; set; }
    }

    public class GridColumn
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string FieldName { get; set; }
        /// <summary>
        /// Visible and VisibleIndex are kept apart here: a column with Visible true is shown even
        /// with VisibleIndex -1, and it is sorted ahead of the others. In DevExpress a VisibleIndex
        /// of -1 hides the column, and setting Visible assigns an index.
        /// </summary>
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; }
        public int MinWidth { get; set; }
        public int MaxWidth { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        /// <summary>
        /// These options are held but never applied to the DataGridView, so AllowEdit false or
        /// ReadOnly true leaves the column editable here, unlike DevExpress. Only
        /// OptionsBehavior.Editable is applied, and it applies to the whole grid.
        /// </summary>
        public ColumnOptions OptionsColumn { get; } = new ColumnOptions();
        public GridView View { get; internal set; }
        /// <summary>The column's position in its view's column collection.</summary>
        public int ColumnHandle => View?.Columns.IndexOf(this) ?? -1;
    }

    public class GridColumnCollection : DXCollection<GridColumn>
    {
        /// <summary>The column bound to that field, or null.</summary>
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum GridRowCellState { Default, Focused }

    public class BaseView : Component, ISupportInitialize
    {
        public GridControl GridControl { get; set; }
        public string Name { get; set; }
        public string PaintStyleName { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, string displayText)
        {
            RowHandle = rowHandle;
            Column = column;
            DisplayText = displayText;
        }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public string DisplayText { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { CellSelect }

    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, GridRowCellState state, AppearanceObject appearance)
        {
            RowHandle = rowHandle;
            Column = column;
            State = state;
            Appearance = appearance;
        }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public GridRowCellState State { get; }
        public AppearanceObject Appearance { get; }
    }

    public class GridViewAppearances
    {
        public AppearanceObject GroupPanel { get; } = new AppearanceObject();
        public AppearanceObject HorzLine { get; } = new AppearanceObject();
        public AppearanceObject VertLine { get; } = new AppearanceObject();
    }

    public class GridOptionsBehavior { public bool Editable { get; set; } = true; }
    public class GridOptionsSelection { public GridMultiSelectMode MultiSelectMode { get; set; } }

    public class GridOptionsView
    {
        public bool AllowHtmlDrawGroups { get; set; }
        public bool ColumnAutoWidth { get; set; } = true;
        public bool ShowDetailButtons { get; set; }
        public bool ShowGroupPanel { get; set; }
        public bool ShowIndicator { get; set; } = true;
        public DefaultBoolean ShowHorizontalLines { get; set; }
        public DefaultBoolean ShowVerticalLines { get; set; }
    }

    public class GridView : BaseView
    {
        DataView rows;
        bool fitting;

        public GridView() { Columns.Added = c => c.View = this; }
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowCellCustomDrawEventHandler CustomDrawCell;

        public int RowCount => rows?.Count ?? 0;

        /// <summary>The cell's value as text ("" for an empty value, a missing column or row).</summary>
        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            // This gives the raw value through Convert.ToString, with no display format or column
            // editor applied. DevExpress returns the text as the cell shows it.
            if (column?.FieldName == null || rowHandle < 0 || rowHandle >= RowCount || !rows.Table.Columns.Contains(column.FieldName)) return "";
            return Convert.ToString(rows[rowHandle][column.FieldName]);
        }

        public string GetRowCellDisplayText(int rowHandle, string fieldName) => GetRowCellDisplayText(rowHandle, Columns[fieldName]);

        /// <summary>The index in the data table of the row shown at the handle (they differ once the view is sorted), or -1.</summary>
        public int GetDataSourceRowIndex(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount ? rows.Table.Rows.IndexOf(rows[rowHandle].Row) : -1;

        /// <summary>
        /// updateEditorValue is ignored and the whole grid is just repainted. DevExpress refreshes
        /// the active cell editor and reloads its value when the flag is true.
        /// </summary>
        public void RefreshEditor(bool updateEditorValue) => GridControl?.Grid.Invalidate();

        public void BestFitColumns()
        {
            if (GridControl == null) return;
            fitting = true;
            GridControl.Grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
            fitting = false;
        }

        /// <summary>Shows the grid's data source through this view's visible columns.</summary>
        internal void Populate()
        {
            var grid = GridControl.Grid;
            var source = GridControl.DataSource;
            rows = source as DataView ?? (source as DataTable)?.DefaultView;
            grid.DataSource = null;
            grid.Columns.Clear();
            grid.CellFormatting -= FormatCell;
            grid.CellFormatting += FormatCell;
            grid.ReadOnly = !OptionsBehavior.Editable;
            grid.RowHeadersVisible = OptionsView.ShowIndicator;
            if (Columns.Count == 0 && rows != null)
                foreach (DataColumn c in rows.Table.Columns)
                    Columns.Add(new GridColumn { FieldName = c.ColumnName, Caption = c.ColumnName, Name = c.ColumnName, Visible = true, VisibleIndex = c.Ordinal });
            foreach (var c in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
            {
                var col = new DataGridViewTextBoxColumn { DataPropertyName = c.FieldName, HeaderText = c.Caption, Name = c.Name, Tag = c };
                if (c.Width > 0) col.Width = c.Width;
                if (c.AppearanceCell.Options.UseBackColor) col.DefaultCellStyle.BackColor = c.AppearanceCell.BackColor;
                if (c.AppearanceCell.TextOptions.HAlignment == HorzAlignment.Far) col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                grid.Columns.Add(col);
            }
            grid.DataSource = rows;
        }

        void FormatCell(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || !(GridControl.Grid.Columns[e.ColumnIndex].Tag is GridColumn column)) return;
            if (CustomDrawCell != null)
            {
                var draw = new RowCellCustomDrawEventArgs(e.RowIndex, column, GetRowCellDisplayText(e.RowIndex, column));
                CustomDrawCell(this, draw);
                e.Value = draw.DisplayText;
                e.FormattingApplied = true;
            }
            if (RowCellStyle != null && !fitting)
            {
                var cell = GridControl.Grid.CurrentCell;
                var state = cell != null && cell.RowIndex == e.RowIndex && cell.ColumnIndex == e.ColumnIndex ? GridRowCellState.Focused : GridRowCellState.Default;
                var style = new RowCellStyleEventArgs(e.RowIndex, column, state, new AppearanceObject());
                RowCellStyle(this, style);
                // Only BackColor is carried over to the cell, and any other appearance setting a
                // handler makes is dropped. DevExpress applies the whole appearance.
                if (!style.Appearance.BackColor.IsEmpty) e.CellStyle.BackColor = style.Appearance.BackColor;
            }
        }
    }
}
