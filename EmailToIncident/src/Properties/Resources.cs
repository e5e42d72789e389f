using System.Drawing;

namespace EmailToIncident.Properties
{
    /// <summary>Blank 16x16 placeholders for the status-strip images the designer names.</summary>
    internal static class Resources
    {
        static Bitmap Blank => new Bitmap(16, 16);
        internal static Bitmap calander => Blank;
        internal static Bitmap agent => Blank;
        internal static Bitmap dbcommon => Blank;
        internal static Bitmap db => Blank;
    }
}
