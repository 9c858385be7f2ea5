/*
 * Fills its client area with a vertical gradient from FirstColor at the top edge to SecondColor at
 * the bottom. Base painting and Paint handlers then draw on top of it.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace CustomControls
{
	public class hkGradientPanel : System.Windows.Forms.Control
	{
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The defaults run from a lighter grey to a darker one.
        /// </summary>
        private Color m_firstColor = Color.FromArgb(170,170,170);
        private Color m_secondColor = Color.FromArgb(120,120,120);

		public hkGradientPanel()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Neither colour setter invalidates; a change shows only at the next repaint.
        /// </summary>
        public System.Drawing.Color FirstColor
        {
            get { return m_firstColor; }
            set { m_firstColor = value; }
        }

        public System.Drawing.Color SecondColor
        {
            get { return m_secondColor; }
            set { m_secondColor = value; }
        }
 
        protected override void OnPaint(PaintEventArgs pe)
        {
            // The brush rectangle spans the full client size, so the gradient stretches over the
            // whole height whatever size the control is; an empty client area has nothing to fill.
            if (ClientRectangle.Width > 0 && ClientRectangle.Height > 0)
            {
                LinearGradientBrush br = new LinearGradientBrush(
                    new RectangleF(0,0,ClientRectangle.Width,ClientRectangle.Height),
                    FirstColor, SecondColor, LinearGradientMode.Vertical );
                pe.Graphics.FillRectangle( br, ClientRectangle );
                br.Dispose();
            }

            base.OnPaint (pe);
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
		}
	}
}
