/*
 * A box with its title drawn in a band across the top and a WorkingArea panel that holds the
 * box's controls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RenmeRix.CustomControls
{
    public class MyGroupBox : Panel
    {
        public Panel WorkingArea { get; } = new Panel();

        public MyGroupBox()
        {
            Controls.Add(WorkingArea);
        }

        public override string Text
        {
            get => base.Text;
            set { base.Text = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, new Font(Font, FontStyle.Bold), new Point(4, 3), Color.White);
        }
    }
}
