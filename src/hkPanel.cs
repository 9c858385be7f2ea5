/*
 * A panel that draws a solid one-pixel border in a settable colour around its client area, after
 * the normal panel painting.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace CustomControls
{
	/// <summary>
	/// Panel control with a border
	/// </summary>
	public class hkPanel : System.Windows.Forms.Panel
	{
		private System.ComponentModel.IContainer components;
		private Color m_borderColor = Color.DarkGray;

		/// <summary>
		/// The setter does not invalidate, so a new colour appears only at the next repaint.
		/// </summary>
		public Color BorderColor
		{
			get	{ return m_borderColor; }
			set	{ m_borderColor = value; }
		}

		public hkPanel()
		{
			InitializeComponent();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Base painting runs first, so the border is drawn over the background.
			base.OnPaint (e);
			ControlPaint.DrawBorder(e.Graphics, ClientRectangle, m_borderColor, ButtonBorderStyle.Solid);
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
