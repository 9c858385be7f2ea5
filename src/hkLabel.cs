/*
 * A label that draws a one-pixel solid border in BorderColor around its client area, on top of the
 * normal label painting, with two pixels of padding and a fixed size.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace CustomControls
{
    public class hkLabel : Label
    {
        public hkLabel()
            : base()
        {
            InitializeComponent();
            // The padding keeps text off the border, and turning AutoSize off keeps the size set
            // by the layout instead of fitting it to the text.
            Padding = new Padding(2);
            AutoSize = false;
        }

        private Color m_borderColor = Color.DarkGray;
        public Color BorderColor
        {
            get
            {
                return m_borderColor;
            }
            set
            {
                // Setting the colour does not invalidate, so a new border colour shows only on the
                // next repaint.
                m_borderColor = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Drawn after base.OnPaint, so the border lies over the background and text.
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, m_borderColor, ButtonBorderStyle.Solid);
        }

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
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
