/*
 * A button that shows a shared grey hatch bitmap as its background while disabled and removes it
 * when enabled. OnPaint checks Enabled on every paint and switches BackgroundImage and ForeColor
 * before the base draws, so the look follows the state without any handler for enabled changes.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace CustomControls
{
    public class hkHatchButton : Button
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        public hkHatchButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Built on the first paint of any instance and shared by all of them. It is 100 by 25
        /// pixels, so a larger button shows it according to BackgroundImageLayout, which tiles by
        /// default.
        /// </summary>
        static Bitmap m_disabledBitmap;

        protected override void OnPaint(PaintEventArgs pea)
        {
            if (m_disabledBitmap == null)
            {
                Color light = Color.FromArgb(240, 240, 240);
                Color dark = Color.FromArgb(190, 190, 190);
                m_disabledBitmap = new Bitmap(100, 25, PixelFormat.Format32bppArgb);
                Graphics g = Graphics.FromImage(m_disabledBitmap);
                // A 50 percent hatch of the two greys.
                HatchBrush hb = new HatchBrush(HatchStyle.Percent50, light, dark);
                g.FillRectangle(hb, 0, 0, 100, 25);
                hb.Dispose();
                g.Dispose();
            }

            if (!Enabled)
            {
                // The swap happens only when no background image is set, so a button given its own
                // image keeps it while disabled. Enabling clears any background image, including
                // one set by the caller, and resets the text to black.
                if (BackgroundImage == null)
                {
                    this.BackgroundImage = m_disabledBitmap;
                    this.ForeColor = Color.FromArgb(100, 100, 100);
                }
            }
            else
            {
                if (this.BackgroundImage != null)
                {
                    this.BackgroundImage = null;
                    this.ForeColor = Color.Black;
                }
            }

            // Base painting comes last, so it uses the image and colour just chosen.
            base.OnPaint(pea);
        }
    }
}
