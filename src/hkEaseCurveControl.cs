/*
 * Previews an ease curve as one cubic Bézier from the bottom-left to the top-right corner of a
 * white, bordered box. EaseIn and EaseOut place the two inner control points horizontally, as
 * fractions of the width, on the bottom and top edges, and changing either repaints at once.
 * Painting is double-buffered and the background step is skipped, so OnPaint fills the whole area
 * itself.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CustomControls
{
    public class hkEaseCurveControl : UserControl
    {
        public hkEaseCurveControl()
        {
            InitializeComponent();
            // With UserPaint and AllPaintingInWmPaint set, all drawing happens in OnPaint, and
            // double buffering draws it off-screen before it is shown.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// The first handle sits 40 percent across the bottom edge and the second 60 percent across
        /// the top. Values are not clamped, so outside 0 to 1 the handles lie outside the box.
        /// </summary>
        protected float m_easeIn = 0.4f;
        protected float m_easeOut = 0.6f;

        public float EaseIn
        {
            get
            {
                return m_easeIn;
            }
            set
            {
                m_easeIn = value;
                // Invalidate followed by Update repaints synchronously, so the curve follows the
                // new value at once.
                this.Invalidate();
                this.Update();
            }
        }

        public float EaseOut
        {
            get
            {
                return m_easeOut;
            }
            set
            {
                m_easeOut = value;
                this.Invalidate();
                this.Update();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs pea)
        {
            // Don't paint the background - will flicker.
        }

        protected override void OnPaint(PaintEventArgs pea)
        {
            // Example for a 100 by 50 control with the default values: the points are (1, 48),
            // (38, 48), (58, 1) and (98, 1). Since y grows downward, the curve rises from the
            // bottom left to the top right.
            PointF[] points = new PointF[4];
            points[0].X = 1;
            points[0].Y = this.Height - 2;
            points[1].X = m_easeIn * this.Width - 2;
            points[1].Y = this.Height - 2;
            points[2].X = m_easeOut * this.Width - 2;
            points[2].Y = 1;
            points[3].X = this.Width - 2;
            points[3].Y = 1;

            Pen p = new Pen(Color.Black);
            Brush b = new SolidBrush(Color.White);

            pea.Graphics.FillRectangle(b, 0, 0, this.Width - 1, this.Height - 1);
            pea.Graphics.DrawRectangle(p, 0, 0, this.Width - 1, this.Height - 1);
            // With four points DrawBeziers draws exactly one segment; the two middle points steer
            // it and don't lie on the curve.
            pea.Graphics.DrawBeziers(p, points);
            p.Dispose(); b.Dispose();
            Validate();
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
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion


        #region Component Designer generated code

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

        #endregion
    }
}
