/*
 * An ellipsis control whose editing child is a TextBox. The constructor hands the box to the base
 * as ChildControl, and Text, ForeColor and BackColor read and write the box, so cell text and the
 * grid's highlight colour land on the text field rather than the surrounding control.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace CustomControls
{
    public class hkEditableEllipsisTextBox : hkEllipsisControl
    {
        protected TextBox m_textBox = new TextBox();

        //
        // Constructor and destructor
        //
        public hkEditableEllipsisTextBox() : base()
        {
            this.InitializeComponent();
            // ChildControl is the part the grid's Tab handling focuses before moving on to the
            // button.
            this.ChildControl  = m_textBox;
        }

        //
        // Fake out text control returning the text box's text
        //
        public override string Text
        {
            set { m_textBox.Text = value; }
	        get
            {
                return m_textBox.Text;
            }
        }

        //
        // Fake out forecolor 
        //
        public override Color ForeColor
        {
            set { m_textBox.ForeColor = value; }
            get { return m_textBox.ForeColor; }
        }

        //
        // Fake out back color
        //
        public override Color BackColor
        {
            set { m_textBox.BackColor = value; }
            get { return m_textBox.BackColor; }
        }

        //
        // Get the underlying text box
        //
        public TextBox ChildTextBox
        {
            get { return m_textBox; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
