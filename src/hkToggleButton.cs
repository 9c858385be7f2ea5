/*
 * Makes a checkbox look and act like a push button that stays in while checked. On each paint it
 * sets or clears BackgroundImage from Checked, then lets the base class draw.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace CustomControls
{
	/// <summary>
	/// Toggle button
	/// </summary>
	public class hkToggleButton : System.Windows.Forms.CheckBox
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created on the first paint of any instance and then shared by every toggle button.
		/// </summary>
		private static Bitmap m_hiliteBitmap;

		public hkToggleButton()
		{
			InitializeComponent();
			Appearance = Appearance.Button;
			AutoSize = true;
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

		protected override void OnPaint(PaintEventArgs pea)
		{
			if (m_hiliteBitmap == null)
			{
				m_hiliteBitmap = new Bitmap(100,25, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				Graphics g = Graphics.FromImage(m_hiliteBitmap);
				g.Clear(Color.FromArgb(125,255,255));
				g.Dispose();
			}
			if (Checked)
			{
				if (BackgroundImage == null)
					BackgroundImage = m_hiliteBitmap;
			}
			else
			{
				// Unchecking clears whatever BackgroundImage is set, including one assigned by a
				// caller.
				if (BackgroundImage != null)
					BackgroundImage = null;
			}
			base.OnPaint(pea);
		}
	}
}
