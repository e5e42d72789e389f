// Blank placeholders for the bar images that MainForm's designer code names (the bars are never shown).
namespace JobCardImport.Properties
{
    internal static class Resources
    {
        internal static System.Drawing.Bitmap Apply_16x16 => new System.Drawing.Bitmap(16, 16);
        internal static System.Drawing.Bitmap Close_16x16 => new System.Drawing.Bitmap(16, 16);
        internal static System.Drawing.Bitmap Index_16x16 => new System.Drawing.Bitmap(16, 16);
        internal static System.Drawing.Bitmap ConvertToParagraphs_16x16 => new System.Drawing.Bitmap(16, 16);
    }
}
