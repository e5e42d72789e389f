/*
 * The date picker that a CalendarCell's grid hosts while the cell is edited.
 */
using System;
using System.Windows.Forms;

namespace RenmeRix.Evolution
{
    public class CalendarEditingControl : DateTimePicker, IDataGridViewEditingControl
    {
        public CalendarEditingControl()
        {
            Format = DateTimePickerFormat.Custom;
            // This format yields the same text as the EditingControlFormattedValue getter, so the
            // picker shows the date exactly as the grid receives it.
            CustomFormat = "yyyy/MM/dd";
        }

        public object EditingControlFormattedValue
        {
            get => Value.ToString("yyyy/MM/dd");
            // Non-string values and text that DateTime.TryParse rejects are ignored, leaving the
            // current Value unchanged.
            set { if (value is string text && DateTime.TryParse(text, out DateTime date)) Value = date; }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) => EditingControlFormattedValue;

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle style)
        {
            Font = style.Font;
            CalendarForeColor = style.ForeColor;
            CalendarMonthBackground = style.BackColor;
        }

        public int EditingControlRowIndex { get; set; }

        /// <summary>The picker keeps the keys that move within it; the grid gets the rest.</summary>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Masking with Keys.KeyCode strips Shift, Ctrl and Alt, so Shift+Left is still treated
            // as Left.
            switch (key & Keys.KeyCode)
            {
                case Keys.Left: case Keys.Up: case Keys.Down: case Keys.Right:
                case Keys.Home: case Keys.End: case Keys.PageDown: case Keys.PageUp:
                    return true;
                default:
                    // Other keys stay with the picker only when the grid has not claimed them.
                    return !dataGridViewWantsInputKey;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll) { }

        public bool RepositionEditingControlOnValueChange => false;

        public DataGridView EditingControlDataGridView { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor => Cursor;

        protected override void OnValueChanged(EventArgs e)
        {
            // Flagging the change and marking the current cell dirty tells the hosting grid there
            // is an edited value to commit when editing ends.
            EditingControlValueChanged = true;
            EditingControlDataGridView?.NotifyCurrentCellDirty(true);
            base.OnValueChanged(e);
        }
    }
}
