/*
 * Hosts one child control beside a small square button whose background is a bitmap built in
 * InitBitmap. Derived controls assign ChildControl in their constructors. OnSizeChanged then
 * places the child on the left and the button on the right, taking the button size from the
 * control's height or, for a text or combo box, from that child's own height. The bitmap is built
 * once and shared by every instance. A tooltip held in m_toolTip is detached from the child by the
 * finalizer or by ClearNestedToolTips walking a control tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace CustomControls
{
    public class hkEllipsisControl : UserControl
    {
        /// <summary>
        /// Created with the control and added in the constructor, so the button exists before any
        /// ChildControl is set.
        /// </summary>
        protected Button m_button = new Button();
        /// <summary>
        /// Shared by every instance and built lazily on the first resize.
        /// </summary>
        protected static Bitmap m_ellipsisBitmap;

        protected Control m_control;
        /// <summary>
        /// When non-null, ToolTipText reads the child's tip from it, and the finalizer and
        /// ClearNestedToolTips detach it from the child.
        /// </summary>
        protected ToolTip m_toolTip;

        public hkEllipsisControl()
        {
            InitializeComponent();
            // Scaling is switched off after InitializeComponent set Font mode, so the pixel layout
            // computed in OnSizeChanged is not rescaled.
            AutoScaleMode = AutoScaleMode.None;
            Margin = new Padding(0);
            this.Controls.Add(m_button);

        }

        /// <summary>
        /// Detaches the child's tooltip only when both the tooltip and the child are still set.
        /// </summary>
        ~hkEllipsisControl()
        {
            if ((m_toolTip != null) &&
                (m_control != null))
            {
                m_toolTip.SetToolTip(m_control, "");
                m_toolTip = null;
            }
        }

        public Control ChildControl
        {
            get
            {
                return m_control;
            }
            set
            {
                // The old child is removed but not disposed, so only one child sits beside the
                // button. Update only repaints; the new child is positioned on the next size
                // change.
                if (m_control != null)
                {
                    this.Controls.Remove(m_control);
                }
                if (value != null)
                {
                    this.Controls.Add(value);
                }
                m_control = value;
                this.Update();
            }
        }

        public Button ChildButton
        {
            get
            {
                return this.m_button;
            }
        }

        /// <summary>
        /// Builds the shared button bitmap from the inactive-caption system colours the first time
        /// it is needed; later calls reuse it.
        /// </summary>
        protected static void InitBitmap()
        {
            if (m_ellipsisBitmap == null)
            {
                Color light = SystemColors.InactiveCaption;
                Color dark = SystemColors.InactiveCaptionText;
                m_ellipsisBitmap = new Bitmap(10, 2);
                m_ellipsisBitmap.SetPixel(0, 0, light);
                m_ellipsisBitmap.SetPixel(1, 0, light);
                m_ellipsisBitmap.SetPixel(2, 0, dark);
                m_ellipsisBitmap.SetPixel(3, 0, dark);
                m_ellipsisBitmap.SetPixel(4, 0, light);
                m_ellipsisBitmap.SetPixel(5, 0, light);
                m_ellipsisBitmap.SetPixel(6, 0, dark);
                m_ellipsisBitmap.SetPixel(7, 0, dark);
                m_ellipsisBitmap.SetPixel(8, 0, light);
                m_ellipsisBitmap.SetPixel(9, 0, light);
                m_ellipsisBitmap.SetPixel(0, 1, light);
                m_ellipsisBitmap.SetPixel(1, 1, light);
                m_ellipsisBitmap.SetPixel(2, 1, dark);
                m_ellipsisBitmap.SetPixel(3, 1, dark);
                m_ellipsisBitmap.SetPixel(4, 1, light);
                m_ellipsisBitmap.SetPixel(5, 1, light);
                m_ellipsisBitmap.SetPixel(6, 1, dark);
                m_ellipsisBitmap.SetPixel(7, 1, dark);
                m_ellipsisBitmap.SetPixel(8, 1, light);
                m_ellipsisBitmap.SetPixel(9, 1, light);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            int width = Width;
            int height = Height;
            // Text and combo boxes set their own height from their font, so that height sizes both
            // the child and the square button. Example: a control 200 by 30 holding a text box 20
            // high gives the text box 180 by 20 at the origin and an 18 by 18 button at x 181, y
            // 1.
            if ((m_control is TextBox) ||
                (m_control is ComboBox))
            {
                // I want the text/combo box to have a fixed height to match the button height.
                //
                height = m_control.Height;
            }

            if (m_control != null)
            {
                m_control.Size = new Size(width - height, height);
                m_control.Location = new Point(0, 0);
            }

            m_button.Size = new Size(height - 2, height - 2);
            m_button.Location = new Point(width - height + 1, 1);
            // Button styling is reapplied on every resize, and the high tab index puts the button
            // late in the container's tab order.
            m_button.FlatStyle = FlatStyle.Flat;
            m_button.FlatAppearance.BorderColor = SystemColors.InactiveCaption;
            m_button.BackColor = SystemColors.InactiveCaptionText;
            InitBitmap();
            m_button.BackgroundImage = m_ellipsisBitmap;
            m_button.BackgroundImageLayout = ImageLayout.Center;
            m_button.Text = "";
            m_button.TextAlign = ContentAlignment.MiddleCenter;
            m_button.TabIndex = 999;
            m_button.TabStop = true;

            // If the child or the button was taken out of Controls, it is added back here, so a
            // resize restores both.
            if ((m_control != null) &&
                (!Controls.Contains(m_control)))
            {
                Controls.Add(m_control);
            }
            if ((m_button != null) &&
                (!Controls.Contains(m_button)))
            {
                this.Controls.Add(m_button);
            }
            this.Invalidate();
        }

        /// <summary>
        /// Returns an empty string when no tooltip is held, otherwise the tip set on ChildControl.
        /// </summary>
        public String ToolTipText
        {
            get
            {
                if (m_toolTip == null)
                {
                    return "";
                }
                return m_toolTip.GetToolTip(this.ChildControl);
            }
            set
            {
                if (m_toolTip == null)
                {
                    m_toolTip = new ToolTip();
                }
                m_toolTip.SetToolTip(this.ChildControl, value);
            }
        }

        /// <summary>
        /// Recurses through a control tree. An hkEllipsisControl ends the descent: its tooltip is
        /// detached from its child and released. Any other control passes the call on to each of
        /// its children. Null is ignored.
        /// </summary>
        public static void ClearNestedToolTips(Control ctl)
        {
            if (ctl == null)
            {
                return;
            }

            if (ctl is hkEllipsisControl)
            {
                hkEllipsisControl e = ctl as hkEllipsisControl;
                if (e.m_toolTip != null)
                {
                    e.m_toolTip.SetToolTip(e.ChildControl, null);
                    e.m_toolTip = null;
                }
            }
            else
            {
                foreach (Control c in ctl.Controls)
                {
                    ClearNestedToolTips(c);
                }
            }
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

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion
    }
}
