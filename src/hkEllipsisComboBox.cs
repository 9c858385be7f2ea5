/*
 * An ellipsis field whose child is a drop-down-list combo box, so the user picks from its items
 * rather than typing. ChildComboBox exposes the combo for filling items and reading the selection,
 * and the base class sizes the button from the combo's height.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace CustomControls
{
    public class hkEllipsisComboBox : hkEllipsisControl
    {
        protected ComboBox m_comboBox = new ComboBox();

        public hkEllipsisComboBox()
            : base()
        {
            InitializeComponent();
            ChildControl = m_comboBox;
            // Set after ChildControl, so the combo is already a child. A drop-down list takes its
            // height from its font, and OnSizeChanged uses that height for the button.
            m_comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public ComboBox ChildComboBox
        {
            get
            {
                return this.m_comboBox;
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
