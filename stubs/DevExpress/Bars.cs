// Stand-in for DevExpress.XtraBars (bar manager, menus, tool bars, Fluent form): the bars are
// built as a MenuStrip/ToolStrips inside the top BarDockControl when the manager's EndInit runs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// These enums hold only the values the designer code uses; DevExpress's BarDockStyle also has
    /// the other edges and Standalone.
    /// </summary>
    public enum BarDockStyle { Top }
    public enum BarCanDockStyle { Top }
    public enum BarItemPaintStyle { Standard, CaptionGlyph }
    public enum BarLinkUserDefines { None, PaintStyle }
    public enum BarItemVisibility { Always, Never }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public class BarManager : Component, ISupportInitialize
    {
        public BarManager(IContainer container) { container?.Add(this); }
        public DXCollection<Bar> Bars { get; } = new DXCollection<Bar>();
        public DXCollection<BarItem> Items { get; } = new DXCollection<BarItem>();
        public DXCollection<BarDockControl> DockControls { get; } = new DXCollection<BarDockControl>();
        public DXCollection<RepositoryItem> RepositoryItems { get; } = new DXCollection<RepositoryItem>();
        public BarAndDockingController Controller { get; set; }
        public Control Form { get; set; }
        public Bar MainMenu { get; set; }
        public int MaxItemId { get; set; }
        public bool AllowCustomization { get; set; }
        public bool AllowQuickCustomization { get; set; }

        public void BeginInit() { }

        /// <summary>Builds one strip per bar with links, top row first, into the top dock control.</summary>
        public void EndInit()
        {
            var top = DockControls.FirstOrDefault(d => d.Dock == DockStyle.Top);
            if (top == null) return;
            top.Controls.Clear();
            int height = 0;
            // A docked-top control added later sits higher, so the lowest row goes in first.
            foreach (var bar in Bars.Where(b => b.LinksPersistInfo.Count > 0).OrderByDescending(b => b.DockRow).ThenByDescending(b => b.DockCol))
            {
                bool menu = bar == MainMenu;
                ToolStrip strip = menu ? new MenuStrip() : new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
                strip.Dock = DockStyle.Top;
                strip.Text = bar.Text;
                Fill(strip.Items, bar.LinksPersistInfo, menu, top);
                top.Controls.Add(strip);
                height += strip.Height;
            }
            top.Height = height;
        }

        internal static void Fill(ToolStripItemCollection into, IEnumerable<LinkPersistInfo> links, bool menu, Control ui)
        {
            foreach (var link in links.Where(l => l.Visible))
            {
                if (link.BeginGroup && into.Count > 0) into.Add(new ToolStripSeparator());
                var style = link.UserDefines == BarLinkUserDefines.PaintStyle ? link.PaintStyle : link.Item.PaintStyle;
                into.Add(link.Item.CreateStripItem(menu, style, ui));
            }
        }
    }

    public class BarAndDockingController : Component, ISupportInitialize
    {
        public BarAndDockingController(IContainer container) { container?.Add(this); }
        public string PaintStyleName { get; set; }
        public DockingProperties PropertiesDocking { get; } = new DockingProperties();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class DockingProperties
    {
        public Docking2010.Views.DockingViewStyle ViewStyle { get; set; }
    }

    /// <summary>A strip along one edge of the form; the top one holds the bars.</summary>
    public class BarDockControl : Panel
    {
        public BarManager Manager { get; set; }
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; }
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool MultiLine { get; set; }
        public bool UseWholeRow { get; set; }
        public bool RotateWhenVertical { get; set; }
    }

    public class Bar
    {
        public string BarName { get; set; }
        public string Text { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public int Offset { get; set; }
        public Size FloatSize { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; }
        public BarOptions OptionsBar { get; } = new BarOptions();
        public DXCollection<LinkPersistInfo> LinksPersistInfo { get; } = new DXCollection<LinkPersistInfo>();
    }

    /// <summary>One link of a bar or sub-menu to an item.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, BarItemPaintStyle paintStyle) : this(item)
        {
            UserDefines = userDefines;
            PaintStyle = paintStyle;
        }
        /// <summary>
        /// In this stub caption, mostRecentlyUsed, width and tag are accepted but ignored.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string caption, bool beginGroup, bool visible,
            bool mostRecentlyUsed, int width, object tag, BarItemPaintStyle paintStyle) : this(userDefines, item, paintStyle)
        {
            BeginGroup = beginGroup;
            Visible = visible;
        }
        internal BarItem Item { get; }
        internal bool BeginGroup { get; }
        internal bool Visible { get; } = true;
        internal BarLinkUserDefines UserDefines { get; }
        internal BarItemPaintStyle PaintStyle { get; }
    }

    /// <summary>A command shown by every link to it; state changes reach the UI thread.</summary>
    public class BarItem
    {
        string caption;
        bool enabled = true;
        BarItemVisibility visibility;
        readonly List<ToolStripItem> shown = new List<ToolStripItem>();
        Control ui;

        public BarItem() { ImageOptions.Changed = Sync; }
        public string Name { get; set; }
        public int Id { get; set; }
        public int GroupIndex { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public string Caption { get => caption; set { caption = value; Sync(); } }
        public bool Enabled { get => enabled; set { enabled = value; Sync(); } }
        public BarItemVisibility Visibility { get => visibility; set { visibility = value; Sync(); } }
        public event ItemClickEventHandler ItemClick;

        internal virtual ToolStripItem CreateStripItem(bool menu, BarItemPaintStyle style, Control ui)
        {
            var t = menu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
            if (!menu && style != BarItemPaintStyle.CaptionGlyph && ImageOptions.Image != null)
                t.DisplayStyle = ToolStripItemDisplayStyle.Image;
            t.Click += (s, e) => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
            return Show(t, ui);
        }

        internal ToolStripItem Show(ToolStripItem t, Control ui)
        {
            this.ui = ui;
            shown.Add(t);
            Sync();
            return t;
        }

        void Sync()
        {
            if (ui != null && ui.IsHandleCreated && ui.InvokeRequired)
            {
                ui.BeginInvoke((Action)Sync);
                return;
            }
            foreach (var t in shown)
            {
                t.Text = caption;
                t.Enabled = enabled;
                t.Visible = visibility != BarItemVisibility.Never;
                t.Image = ImageOptions.Image;
            }
        }
    }

    public class BarButtonItem : BarItem { }

    /// <summary>
    /// In this stub BarCheckItem is a plain item with no Checked state, unlike DevExpress's.
    /// </summary>
    public class BarCheckItem : BarItem { }

    public class BarSubItem : BarItem
    {
        public DXCollection<LinkPersistInfo> LinksPersistInfo { get; } = new DXCollection<LinkPersistInfo>();

        internal override ToolStripItem CreateStripItem(bool menu, BarItemPaintStyle style, Control ui)
        {
            var m = new ToolStripMenuItem();
            BarManager.Fill(m.DropDownItems, LinksPersistInfo, true, ui);
            return Show(m, ui);
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public enum DockingViewStyle { Classic, Light }
}

namespace DevExpress.XtraBars.FluentDesignSystem
{
    public class FluentDesignForm : XtraForm
    {
        public FluentDesignFormContainer ControlContainer { get; set; }
        public FluentDesignFormControl FluentDesignFormControl { get; set; }
    }

    public class FluentDesignFormContainer : Panel { }

    /// <summary>The Fluent title strip: an empty band across the top of the form.</summary>
    public class FluentDesignFormControl : Control, ISupportInitialize
    {
        public FluentDesignFormControl() { Dock = DockStyle.Top; }
        public FluentDesignForm FluentDesignForm { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
