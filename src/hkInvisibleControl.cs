/*
 * A control that paints nothing of its own. hkSpinnerControl docks it over its spin buttons, so
 * the buttons stay visible beneath it while its mouse events reach the spinner's drag handlers.
 */
using System.Windows.Forms;

namespace CustomControls
{
    public class hkInvisibleControl : Control
    {
        public hkInvisibleControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = System.Drawing.Color.Transparent;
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

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }
    }
}
