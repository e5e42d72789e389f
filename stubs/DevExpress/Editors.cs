// Stand-in for DevExpress.XtraEditors (forms, buttons, text/check/combo/look-up/radio editors),
// its .Controls and .Repository settings, and DevExpress.XtraTab: each editor is the matching
// Windows Forms control with the editor's own members on top.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class FormIconOptions
    {
        readonly Form form;
        internal FormIconOptions(Form form) { this.form = form; }
        public Icon Icon { get => form.Icon; set { if (value != null) form.Icon = value; } }
    }

    public class XtraForm : Form
    {
        public XtraForm() { IconOptions = new FormIconOptions(this); }
        public FormIconOptions IconOptions { get; }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            ImageOptions.Changed = () => Image = ImageOptions.Image;
            TextImageRelation = TextImageRelation.ImageBeforeText;
        }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
    }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class TextEdit : TextBox
    {
        public TextEdit() { Properties = new RepositoryItemButtonEdit(); }
        public RepositoryItemButtonEdit Properties { get; }
        public object EditValue { get => Text; set => Text = Convert.ToString(value); }
    }

    /// <summary>A text box with a "..." button at its right that raises ButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        /// <summary>
        /// This stub always draws a single button and passes the first entry of Properties.Buttons
        /// whichever was meant. DevExpress draws one button for each entry.
        /// </summary>
        public ButtonEdit()
        {
            var button = new Label { Text = "...", Dock = DockStyle.Right, Width = 22, Cursor = Cursors.Default, BorderStyle = BorderStyle.FixedSingle,
                TextAlign = ContentAlignment.MiddleCenter, BackColor = SystemColors.Control };
            button.Click += (s, e) => OnButtonPressed();
            Controls.Add(button);
        }
        public event ButtonPressedEventHandler ButtonClick;
        protected virtual void OnButtonPressed() =>
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(Properties.Buttons.FirstOrDefault()));
    }

    /// <summary>A read-only box listing the checked items; its button drops down the check list.</summary>
    public class CheckedComboBoxEdit : ButtonEdit
    {
        public CheckedComboBoxEdit() { ReadOnly = true; BackColor = SystemColors.Window; }
        public new RepositoryItemCheckedComboBoxEdit Properties { get; } = new RepositoryItemCheckedComboBoxEdit();

        /// <summary>The checked values joined by ", "; setting it checks the listed values.</summary>
        public override string Text
        {
            get => base.Text;
            set
            {
                if (Properties == null) { base.Text = value; return; }
                var wanted = (value ?? "").Split(',').Select(v => v.Trim()).ToList();
                foreach (var item in Properties.Items)
                    item.CheckState = wanted.Contains(Convert.ToString(item.Value)) ? CheckState.Checked : CheckState.Unchecked;
                ShowChecked();
            }
        }

        void ShowChecked() => base.Text = string.Join(", ",
            Properties.Items.Where(i => i.CheckState == CheckState.Checked).Select(i => Convert.ToString(i.Value)));

        protected override void OnButtonPressed()
        {
            var list = new ContextMenuStrip();
            foreach (var item in Properties.Items)
            {
                var entry = new ToolStripMenuItem(Convert.ToString(item.Value)) { CheckOnClick = true, CheckState = item.CheckState };
                entry.CheckStateChanged += (s, e) => { item.CheckState = entry.CheckState; ShowChecked(); };
                list.Items.Add(entry);
            }
            list.Closing += (s, e) => e.Cancel = e.CloseReason == ToolStripDropDownCloseReason.ItemClicked;
            list.Closed += (s, e) => list.Dispose();
            list.Show(this, new Point(0, Height));
        }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit() { Properties = new RepositoryItemCheckEdit(this); }
        public RepositoryItemCheckEdit Properties { get; }
        /// <summary>
        /// Only the boolean true checks the box here, and ValueChecked, ValueUnchecked and
        /// ValueGrayed are stored but never used. DevExpress maps EditValue through those values
        /// and supports a grayed state.
        /// </summary>
        public object EditValue { get => Checked; set => Checked = true.Equals(value); }
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit() { Properties = new RepositoryItemComboBox(this); }
        public RepositoryItemComboBox Properties { get; }
        public object EditValue { get => Text; set => Text = Convert.ToString(value); }
    }

    /// <summary>A drop-down list of a table's rows: the box shows DisplayMember, the list every column.</summary>
    public class LookUpEdit : ComboBox
    {
        bool binding;

        public LookUpEdit()
        {
            Properties = new RepositoryItemLookUpEdit(this);
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
        }
        public RepositoryItemLookUpEdit Properties { get; }
        public event EventHandler EditValueChanged;

        /// <summary>The display text of the chosen row, or NullText when none is chosen.</summary>
        public override string Text { get => SelectedIndex < 0 ? Properties?.NullText ?? "" : base.Text; set => base.Text = value; }

        /// <summary>
        /// Binding clears the selection and raises no EditValueChanged. This stub gives LookUpEdit
        /// no EditValue, unlike DevExpress, so the chosen value is read through the ComboBox
        /// members.
        /// </summary>
        internal void Bind(object source)
        {
            binding = true;
            DisplayMember = Properties.DisplayMember;
            ValueMember = Properties.ValueMember;
            DataSource = source;
            SelectedIndex = -1;
            binding = false;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!binding) EditValueChanged?.Invoke(this, e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                var row = Items[e.Index] as System.Data.DataRowView;
                string text = (e.State & DrawItemState.ComboBoxEdit) != 0 || row == null || Properties.Columns.Count == 0
                    ? GetItemText(Items[e.Index])
                    : string.Join("  |  ", Properties.Columns.Select(c => Convert.ToString(row[c.FieldName])));
                TextRenderer.DrawText(e.Graphics, text, e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
        }
    }

    /// <summary>Radio buttons side by side. SelectedIndex is the first item whose value equals EditValue.</summary>
    public class RadioGroup : Panel
    {
        object editValue;
        int shownIndex = -1;

        public RadioGroup()
        {
            Properties = new RepositoryItemRadioGroup();
            Properties.Items.Added = item =>
            {
                var radio = new RadioButton { Text = item.Description, AutoCheck = false };
                radio.Click += (s, e) => EditValue = item.Value;
                Controls.Add(radio);
                shownIndex = SelectedIndex;
                ShowSelected();
            };
        }
        public RepositoryItemRadioGroup Properties { get; }
        public event EventHandler SelectedIndexChanged;

        public object EditValue
        {
            get => editValue;
            set
            {
                editValue = value;
                ShowSelected();
                if (SelectedIndex == shownIndex) return;
                shownIndex = SelectedIndex;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SelectedIndex
        {
            get => Properties.Items.ToList().FindIndex(i => Equals(i.Value, editValue));
            set => EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null;
        }

        void ShowSelected()
        {
            int selected = SelectedIndex;
            for (int i = 0; i < Controls.Count; i++) ((RadioButton)Controls[i]).Checked = i == selected;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int n = Controls.Count;
            // Radio buttons are always laid out in one row of equal widths, whatever the item
            // count.
            for (int i = 0; i < n; i++) Controls[i].SetBounds(i * Width / n, 0, Width / n, Height);
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Combo }
    public enum BorderStyles { Default, NoBorder }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public class CheckedListBoxItem
    {
        public CheckedListBoxItem(object value) { Value = value; }
        public object Value { get; }
        public CheckState CheckState { get; set; }
    }

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName, string caption) { FieldName = fieldName; Caption = caption; }
        public string FieldName { get; }
        public string Caption { get; }
    }

    public class RadioGroupItem
    {
        public RadioGroupItem(object value, string description) { Value = value; Description = description; }
        public object Value { get; }
        public string Description { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>An editor's settings; those that change nothing here are kept as plain values.</summary>
    public class RepositoryItem : ISupportInitialize
    {
        public string Name { get; set; }
        public bool AutoHeight { get; set; }
        /// <summary>
        /// ReadOnly, BorderStyle and the appearance settings are stored but do not change the
        /// control in this stub. In DevExpress, ReadOnly makes the editor read-only.
        /// </summary>
        public bool ReadOnly { get; set; }
        public BorderStyles BorderStyle { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemTextEdit : RepositoryItem { }

    public class RepositoryItemProgressBar : RepositoryItem { }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public DXCollection<EditorButton> Buttons { get; } = new DXCollection<EditorButton>();
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItemButtonEdit
    {
        public DXCollection<CheckedListBoxItem> Items { get; } = new DXCollection<CheckedListBoxItem>();
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        readonly ComboBox owner;
        internal RepositoryItemComboBox(ComboBox owner) { this.owner = owner; }
        public ComboBox.ObjectCollection Items => owner.Items;
    }

    public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
    {
        readonly LookUpEdit owner;
        object dataSource;
        internal RepositoryItemLookUpEdit(LookUpEdit owner) { this.owner = owner; }
        public DXCollection<LookUpColumnInfo> Columns { get; } = new DXCollection<LookUpColumnInfo>();
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public string NullText { get; set; }
        public string NullValuePrompt { get; set; }
        public object DataSource { get => dataSource; set { dataSource = value; owner.Bind(value); } }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public DXCollection<RadioGroupItem> Items { get; } = new DXCollection<RadioGroupItem>();
    }

    /// <summary>Check-box settings; Caption is the owning CheckEdit's text.</summary>
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        readonly CheckBox owner;
        string caption;
        public RepositoryItemCheckEdit() { }
        internal RepositoryItemCheckEdit(CheckBox owner) { this.owner = owner; }
        public string Caption { get => owner?.Text ?? caption; set { caption = value; if (owner != null) owner.Text = value; } }
        public object ValueChecked { get; set; }
        public object ValueGrayed { get; set; }
        public object ValueUnchecked { get; set; }
    }
}

namespace DevExpress.XtraTab
{
    /// <summary>
    /// This stub has only Top and Bottom, and HeaderLocation maps them onto TabControl.Alignment;
    /// DevExpress also offers Left and Right.
    /// </summary>
    public enum TabHeaderLocation { Top, Bottom }

    public class XtraTabPage : TabPage { }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public string PaintStyleName { get; set; }
        public XtraTabPage SelectedTabPage { get => SelectedTab as XtraTabPage; set => SelectedTab = value; }
        public TabHeaderLocation HeaderLocation
        {
            get => Alignment == TabAlignment.Bottom ? TabHeaderLocation.Bottom : TabHeaderLocation.Top;
            set => Alignment = value == TabHeaderLocation.Bottom ? TabAlignment.Bottom : TabAlignment.Top;
        }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
