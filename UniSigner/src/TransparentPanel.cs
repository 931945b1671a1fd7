/*
 * WinForms panel drawn as a see-through fill of its BackColor with a red one-pixel border. An
 * extended window style set at handle creation gives the transparency, and Opacity, a percentage,
 * sets the alpha of each repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UniSigner
{
    public class TransparentPanel : Panel
    {
        private int opacity = 50;
        public int Opacity
        {
            get
            { return opacity; }
            set
            {
                if (value < 0 || value > 100) throw new ArgumentException("Value must be between 0 and 100");
                opacity = value;
            }
        }

        // Flag for transparency
        private const int WS_EX_TRANSPARENT = 0x20;
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // WS_EX_TRANSPARENT lets the windows underneath paint first, so they show through
                // the fill.
                cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // The percentage maps to alpha by integer math: 50 gives 50 * 255 / 100 = 127.
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(opacity * 255 / 100, this.BackColor)))
            {
                e.Graphics.FillRectangle(brush, this.ClientRectangle);
                e.Graphics.DrawRectangle(Pens.Red, 0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            }
            base.OnPaint(e);
        }
    }
}
