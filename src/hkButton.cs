/*
 * Paints a push button as a rounded shape with a vertical gradient and a translucent gloss over
 * its upper half, in place of the stock look. The mouse overrides move a private three-value state
 * between normal, hover and pressed, and each one invalidates the control. OnPaint clears the
 * client area and hands off to NormalButton. NormalButton picks a brush and a pen from that state,
 * from Enabled and from IsDefault, calls DrawButton for the shape, then draws the image and the
 * centred caption. The brushes and pens are created once per instance and reused by every paint
 * until Dispose releases them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace CustomControls
{
	public class hkButton : System.Windows.Forms.Button
	{
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Visual state set by the mouse overrides; Normal covers both "pointer away" and "just
        /// released", since MouseUp resets to it.
        /// </summary>
        private enum ButtonState
        {
            Normal,
            MouseOver,
            Clicked
        }

        /// <summary>
        /// Each fill brush gives the bottom colour of the gradient that DrawButton paints; the top
        /// of that gradient is always white.
        /// </summary>
        private SolidBrush m_defaultButtonBrush = new SolidBrush(Color.FromArgb(187,200,215));
        private SolidBrush m_normalBrush = new SolidBrush(Color.FromArgb(172,176,193));
        private SolidBrush m_mouseOverBrush = new SolidBrush(Color.FromArgb(156,162,182));
        private SolidBrush m_mouseOverDefaultButtonBrush = new SolidBrush(Color.FromArgb(240,244,249));

        private SolidBrush m_clickedBrush = new SolidBrush(Color.FromArgb(123,130,157));
        /// <summary>
        /// The disabled brush and pens use alpha 120, so the grey background shows through a
        /// disabled button.
        /// </summary>
        private SolidBrush m_disabledBrush = new SolidBrush( Color.FromArgb( 120, 220,220,220 ) );

        private SolidBrush m_textBrush = new SolidBrush( Color.Black );
        private SolidBrush m_textDisabledBrush = new SolidBrush( Color.FromArgb( 120, 80, 80, 80 ) );
        
        private Pen m_mouseOverPen = new Pen( Color.FromArgb(117,120,166), 1);
        private Pen m_blackPen = new Pen( Color.FromArgb(70,70,70), 1);
        private Pen m_defaultButtonPen = new Pen(Color.FromArgb(75,130,156), 1);
        private Pen m_disabledPen = new Pen( Color.FromArgb( 120, 70, 70, 70 ), 1 );
        
        /// <summary>
        /// Written only by the four mouse overrides and read by NormalButton when choosing colours.
        /// </summary>
        private ButtonState m_state = ButtonState.Normal;

        /// <summary>
        /// Light grey painted over the whole client area before the button, so the pixels outside
        /// the rounded corners get a fixed colour.
        /// </summary>
        private SolidBrush  m_bgBrush = new SolidBrush(Color.FromArgb(225, 225, 225));


		/// <summary>
		/// The 100 by 20 default gives a 98 by 18 body after NormalButton's 1-pixel inset.
		/// ResizeRedraw repaints everything on resize, so the centred caption and the shape follow
		/// the new size. DoubleBuffer with AllPaintingInWmPaint hides the background fill that is
		/// drawn before the gradient.
		/// </summary>
		public hkButton()
		{
            InitializeComponent();
		    Size = new Size(100, 20);
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.Selectable
                | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Releases the GDI brushes and pens on every call, whether or not disposing is true, and
        /// nulls them so that a second call skips them; the container is released only on the
        /// disposing path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_defaultButtonBrush != null)    m_defaultButtonBrush.Dispose();
            if (m_normalBrush != null)           m_normalBrush.Dispose();
            if (m_mouseOverBrush != null)        m_mouseOverBrush.Dispose();
            if (m_mouseOverDefaultButtonBrush != null)   m_mouseOverDefaultButtonBrush.Dispose();
            if (m_clickedBrush != null)          m_clickedBrush.Dispose();
            if (m_disabledBrush != null)         m_disabledBrush.Dispose();
            if (m_textBrush != null)             m_textBrush.Dispose();
            if (m_textDisabledBrush != null)     m_textDisabledBrush.Dispose();
            if (m_mouseOverPen != null)          m_mouseOverPen.Dispose();
            if (m_blackPen != null)              m_blackPen.Dispose();
            if (m_defaultButtonPen != null)      m_defaultButtonPen.Dispose();
            if (m_disabledPen != null)           m_disabledPen.Dispose();
            if (m_bgBrush != null)               m_bgBrush.Dispose();

            m_defaultButtonBrush = null;
            m_normalBrush = null;
            m_mouseOverBrush = null;
            m_mouseOverDefaultButtonBrush = null;
            m_clickedBrush = null;
            m_disabledBrush = null;
            m_textBrush = null;
            m_textDisabledBrush = null;
            m_mouseOverPen = null;
            m_blackPen = null;
            m_defaultButtonPen = null;
            m_disabledPen = null;
            m_bgBrush = null;


            if ( disposing && (components != null) )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Overridden only to invalidate on change, so a new caption is repainted at once with its
        /// centring recomputed.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                Invalidate();
            }
        }


        /// <summary>
        /// Fills a rounded rectangle whose corner radius is one sixth of the height, overlays a
        /// highlight over the top half inset 3 pixels at each side, and strokes the outline only
        /// when borderColor is not null. For the default 98 by 18 body at (1,1): radius 3, corner
        /// diameter 6, arcX 93, arcY 13; the highlight spans x 4 to 96 and y 1 to 10. The arcs
        /// sweep clockwise from the top-right corner, so the lines and arcs join into one closed
        /// outline.
        /// </summary>
        public void DrawButton( Graphics g, SolidBrush fillColor,
            Pen borderColor, float x, float y,
            float width, float height )
        {

            float radius = height / 6.0f;
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            float arcX = x + width - (radius * 2);
            float arcY = y + height - (radius * 2);
            
            path.AddLine( (x + radius), y, arcX, y );
            path.AddArc( arcX, y, radius * 2, radius * 2, 270, 90 );
            path.AddLine( x + width, (y+radius), x + width, arcY );
            path.AddArc( arcX, arcY, radius * 2, radius * 2, 0, 90 );
            path.AddLine( arcX, y + height, (x + radius), y + height );
            path.AddArc( x, arcY, radius * 2, radius * 2, 90, 90 );
            path.AddLine( x, arcY, x, y + radius );
            path.AddArc( x, y, radius * 2, radius * 2, 180, 90 );
            path.CloseFigure();


            System.Drawing.Drawing2D.GraphicsPath path2 = new System.Drawing.Drawing2D.GraphicsPath();
            float arcX2 = x + width - (radius * 2);
            // The highlight's lower corners sit above the midline; height/2 minus the 2r diameter
            // equals height/6, which stays positive for any positive height.
            float arcY2 = y + height/2 - (radius * 2);
            path2.AddLine( (x + radius + 3), y, arcX2 - 3, y );
            path2.AddArc( arcX2 - 3, y, radius * 2, radius * 2, 270, 90 );
            path2.AddLine( x - 3 + width, (y+radius), x - 3 + width, arcY2 );
            path2.AddArc( arcX2 - 3, arcY2, radius * 2, radius * 2, 0, 90 );
            path2.AddLine( arcX2 - 3, y + height/2, (x + radius + 3), y + height/2 );
            path2.AddArc( x + 3, arcY2, radius * 2, radius * 2, 90, 90 );
            path2.AddLine( x + 3, arcY2, x + 3, y + radius );
            path2.AddArc( x + 3, y, radius * 2, radius * 2, 180, 90 );
            path2.CloseFigure();



            // Only the colour of fillColor is used here, as the gradient's bottom end.
            System.Drawing.Drawing2D.LinearGradientBrush br = new System.Drawing.Drawing2D.LinearGradientBrush(
                new RectangleF(x, y, width, height),
                Color.FromArgb(255,255,255), fillColor.Color,
                System.Drawing.Drawing2D.LinearGradientMode.Vertical );

            
            // White at alpha 90 lightens the upper half without hiding the gradient underneath.
            SolidBrush brush2 = new SolidBrush( Color.FromArgb( 90, 255,255,255 ) );
            

            // The gloss is filled after the gradient and the border is stroked last, so neither
            // fill covers the outline.
            g.FillPath( br, path );
            g.FillPath( brush2, path2);
            br.Dispose();
            brush2.Dispose();
            if( borderColor != null ) g.DrawPath( borderColor, path );
            path.Dispose();
            path2.Dispose();
        }

       
       
        /// <summary>
        /// Centres the caption by halving the measured size and the control size with integer
        /// truncation: a 40 by 13 caption on a 100 by 20 button lands at (30, 4). The disabled
        /// branch returns early and never draws Image.
        /// </summary>
        protected void NormalButton(Graphics g)
        {
            // Anti-aliasing is used for the curved shape and turned off again before each
            // DrawString call.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            SizeF size = g.MeasureString(Text, Font);
            int textX = Size.Width / 2 - (int)(size.Width / 2);
            int textY = Size.Height / 2 - (int)(size.Height / 2);
            // The one-pixel inset keeps the border stroke inside the client area.
            Rectangle fillRect = new Rectangle( ClientRectangle.X + 1,
                ClientRectangle.Y + 1,
                ClientRectangle.Width - 2,
                ClientRectangle.Height - 2 );

            if ( this.Enabled == false )
            {
                DrawButton( g, m_disabledBrush, m_disabledPen,
                    fillRect.X, fillRect.Y,
                    fillRect.Width, fillRect.Height );

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                g.DrawString( Text, Font, m_textDisabledBrush, textX, textY );
                return;
            }
            switch (m_state)
            {
                case ButtonState.Normal:
                    // IsDefault changes the look only in the Normal state; hover and pressed look
                    // the same for every button.
                    if (IsDefault)
                    {
                        DrawButton( g, m_defaultButtonBrush, m_defaultButtonPen,
                            fillRect.X, fillRect.Y,
                            fillRect.Width, fillRect.Height );
                    }
                    else
                    {
                        DrawButton( g, m_normalBrush, m_blackPen,
                            fillRect.X, fillRect.Y,
                            fillRect.Width, fillRect.Height);
                    }
                    // In this state the image is drawn before the caption, so the text lies on
                    // top; the hover and pressed states draw the image after the text.
                    if (Image != null)
                    {
                        int x = ClientRectangle.Width / 2 - Image.Width / 2;
                        int y = ClientRectangle.Height / 2 - Image.Height / 2;
                        g.DrawImage(Image, x, y + 1, Image.Width, Image.Height);
                    }
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                    g.DrawString(Text, Font, m_textBrush, textX, textY);
                    break;

                case ButtonState.MouseOver:
                    DrawButton( g, m_mouseOverBrush, m_mouseOverPen,
                            fillRect.X, fillRect.Y,
                            fillRect.Width, fillRect.Height );
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                    g.DrawString(Text, Font, m_textBrush, textX, textY);

                    if (Image != null)
                    {
                        int x = ClientRectangle.Width / 2 - Image.Width / 2;
                        int y = ClientRectangle.Height / 2 - Image.Height / 2;
                        g.DrawImage(Image, x, y + 1, Image.Width, Image.Height);

                    }

                    break;

                case ButtonState.Clicked:
                    DrawButton( g, m_clickedBrush, m_blackPen,
                            fillRect.X, fillRect.Y,
                            fillRect.Width, fillRect.Height );
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                    // The caption and the image both shift one pixel right and down compared with
                    // the other states, so the button looks pushed in.
                    g.DrawString(Text, Font, m_textBrush, textX+1, textY+1);

                    if (Image != null)
                    {
                        int x = ClientRectangle.Width / 2 - Image.Width / 2;
                        int y = ClientRectangle.Height / 2 - Image.Height / 2;
                        g.DrawImage(Image, x+1, y+2, Image.Width, Image.Height);

                    }


                    break;
            }
        }

        /// <summary>
        /// base.OnPaint is not called, so the stock button look is never drawn and Paint handlers
        /// attached to this control are not raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            g.FillRectangle(m_bgBrush,
                ClientRectangle.X,
                ClientRectangle.Y,
                ClientRectangle.Width,
                ClientRectangle.Height );


            NormalButton(g);
        }

        /// <summary>
        /// Leaving resets to Normal from hover or pressed, so dragging off a pressed button drops
        /// the pressed look.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            m_state = ButtonState.Normal;
            Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Releasing resets to Normal even while the pointer is still over the button, so the hover
        /// look returns only after the pointer leaves and enters again.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_state = ButtonState.Normal;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            m_state = ButtonState.MouseOver;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_state = ButtonState.Clicked;
            Invalidate();
            base.OnMouseDown(e);
        }
	}
}
