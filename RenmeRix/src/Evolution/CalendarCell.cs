/*
 * Provides a DataGridView text cell for dates. It displays values as yyyy/MM/dd, declares DateTime
 * as its value type and uses CalendarEditingControl for editing. A blank cell opens the editor at
 * the current time.
 */
using System;
using System.Windows.Forms;

namespace RenmeRix.Evolution
{
    public class CalendarCell : DataGridViewTextBoxCell
    {
        public CalendarCell()
            : base()
        {
            this.Style.Format = "yyyy/MM/dd";
        }
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // EditType below makes the grid host a CalendarEditingControl, which is why this cast
            // is expected to succeed.
            CalendarEditingControl ctl = DataGridView.EditingControl as CalendarEditingControl;
            // An empty value falls back to DefaultNewRowValue, which is DateTime.Now at that
            // moment. Otherwise the stored value's text is parsed with the current culture's
            // rules.
            if (this.Value == null || this.Value.ToString() == string.Empty) ctl.Value = (DateTime)this.DefaultNewRowValue;
            else ctl.Value = DateTime.Parse(this.Value.ToString());
        }
        public override Type EditType
        {
            get
            {
                return typeof(CalendarEditingControl);
            }
        }
        public override Type ValueType
        {
            get
            {
                return typeof(DateTime);
            }
        }
        public override object DefaultNewRowValue
        {
            get
            {
                return System.DateTime.Now;
            }
        }
    }
}
