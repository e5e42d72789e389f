// Stand-in for DevExpress.Utils and DevExpress.LookAndFeel (appearance, image and look-and-feel
// settings the designer code sets), plus the namespaces the programs import without using a type.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }
    public enum HorzAlignment { Default, Near, Center, Far }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    /// <summary>Colours and font for a grid cell, header or editor.</summary>
    public class AppearanceObject
    {
        /// <summary>Shared by every caller, as in the original; the grid never paints from it.</summary>
        public static readonly AppearanceObject EmptyAppearance = new AppearanceObject();
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }

    /// <summary>Image settings of a bar item or button; owners repaint when Image changes.</summary>
    public class ImageOptions
    {
        Image image;
        internal Action Changed;
        public Image Image { get => image; set { image = value; Changed?.Invoke(); } }
        public Image LargeImage { get; set; }
    }

    /// <summary>A list with AddRange that tells its owner about each added item.</summary>
    public class DXCollection<T> : Collection<T>
    {
        internal Action<T> Added;
        public void AddRange(IEnumerable<T> items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Added?.Invoke(item); }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, Office2003 }

    public class UserLookAndFeel
    {
        public LookAndFeelStyle Style { get; set; }
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public bool UseWindowsXPTheme { get; set; }
    }
}

// Imported by the programs but none of their types is used: each needs only to exist.
namespace DevExpress.Data { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.DXErrorProvider { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.ViewInfo { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.Popup { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.Mask { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.Filtering { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.Drawing { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Views.Base.ViewInfo { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Views.Grid.ViewInfo { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Views.Card.ViewInfo { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Views.BandedGrid.ViewInfo { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraBars.Docking2010.Views.WindowsUI { internal static class NamespaceAnchor { } }
