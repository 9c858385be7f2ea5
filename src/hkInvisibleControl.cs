/*
 * A control that paints nothing of its own. hkSpinnerControl docks it over its spin buttons, so
 * the buttons stay visible beneath it while its mouse events reach the spinner's drag handlers.
 * Where the windowing system gives it an opaque window, it draws the siblings it covers instead.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CustomControls
{
    public class hkInvisibleControl : Control
    {
        public hkInvisibleControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // WS_EX_TRANSPARENT: the windows beneath are drawn first and show through.
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x20;
                return cp;
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Docked right means the parent's right edge, even when a sibling is docked there too.
            if (Dock == DockStyle.Right && Parent != null)
            {
                x = Parent.ClientSize.Width - width;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (Parent == null)
            {
                return;
            }
            for (int i = Parent.Controls.Count - 1; i > Parent.Controls.IndexOf(this); i--)
            {
                Control c = Parent.Controls[i];
                if (c.Visible && c.Width > 0 && c.Height > 0 && c.Bounds.IntersectsWith(Bounds))
                {
                    using (Bitmap bmp = new Bitmap(c.Width, c.Height))
                    {
                        c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
                        pevent.Graphics.DrawImage(bmp, c.Left - Left, c.Top - Top);
                    }
                }
            }
        }
    }
}
