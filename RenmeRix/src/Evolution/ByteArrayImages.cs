/*
 * The 16x16 status-strip icons, as blank (transparent) placeholder images built in code.
 */
using System.Drawing;

namespace RenmeRix.Evolution
{
    public static class ByteArrayImages
    {
        public static Image Calendar_16x16 { get; } = new Bitmap(16, 16);
        public static Image Agent_16x16 { get; } = new Bitmap(16, 16);
        public static Image Database_16x16 { get; } = new Bitmap(16, 16);
    }
}
