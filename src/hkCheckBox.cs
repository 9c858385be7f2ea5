/*
 * A check box that can lay a translucent red rectangle over itself to flag an error. Setting
 * ShowMultiEditError repaints at once, and OnPaint draws the overlay after the normal check box.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CustomControls
{
    public class hkCheckBox : System.Windows.Forms.CheckBox
    {
        private bool m_showMultiEditError;
        public bool ShowMultiEditError
        {
            get
            {
                return m_showMultiEditError;
            }
            set
            {
                m_showMultiEditError = value;
                // Refresh repaints synchronously, so the overlay appears or disappears as soon as
                // the flag changes.
                this.Refresh();
            }
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        // A transparent red brush.
        private SolidBrush redBrush = new SolidBrush(Color.FromArgb(40, 255, 0, 0));

        public hkCheckBox()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            if (ShowMultiEditError)
            {
                // The coordinates are fixed: a 13 by 11 rectangle at x 0, y 3, whatever the
                // control's size, font or CheckAlign.
                pevent.Graphics.FillRectangle(redBrush, 0, 3, 13, 11);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The brush belongs to this control, so it is disposed on either dispose path and then
            // nulled so a second call does nothing.
            if (redBrush != null)
            {
                redBrush.Dispose();
            }
            redBrush = null;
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
    }
}
