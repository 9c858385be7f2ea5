/*
 * An ellipsis field whose child is a read-only, light-grey hkDummyTextBox, so the value can be set
 * from code but not typed. Text, ForeColor and BackColor are forwarded to that inner box, so they
 * describe the field rather than the surrounding user control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace CustomControls
{
    public class hkEllipsisTextBox : hkEllipsisControl
    {
        /// <summary>
        /// Field initialisers run before the base constructor, so the box already exists if the
        /// overridden colour or text members are reached during base construction.
        /// </summary>
        protected TextBox m_textBox = new hkDummyTextBox();

        public hkEllipsisTextBox()
            : base()
        {
            InitializeComponent();
            ChildControl = m_textBox;
            m_textBox.BackColor = SystemColors.ControlLight;
            // ReadOnly, combined with hkDummyTextBox restoring its recorded text on key release,
            // keeps typing from changing the value.
            m_textBox.ReadOnly = true;
            m_textBox.TabIndex = 0;
            m_textBox.TabStop = true;
        }

        /// <summary>
        /// Writing goes through the inner box's Text setter, which also records the value that
        /// hkDummyTextBox restores after each key release.
        /// </summary>
        public override String Text
        {
            get
            {
                return m_textBox.Text;
            }
            set
            {
                m_textBox.Text = value;
            }
        }

        public override Color ForeColor
        {
            get
            {
                return m_textBox.ForeColor;
            }
            set
            {
                m_textBox.ForeColor = value;
            }
        }

        /// <summary>
        /// Reads and writes the inner box, so the user control's own background can't be changed
        /// through this property.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return m_textBox.BackColor;
            }
            set
            {
                m_textBox.BackColor = value;
            }
        }

        public TextBox ChildTextBox
        {
            get
            {
                return this.m_textBox;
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
    }
}
