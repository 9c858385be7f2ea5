/*
 * Implements a panel that switches between two heights, either when its embedded button is clicked
 * or when Collapsed is set. Expand and Collapse share the m_collapsed flag: each sets it, swaps
 * the button image, resizes the panel, and resizes the GroupBox child to the panel width minus 10
 * and the chosen height minus 5. The Resize handler reapplies the same sizes from m_collapsed
 * whenever the panel is resized. Only a button click raises ButtonPressed, and it does so after
 * the state has changed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CustomControls
{
    public class hkCollapsePanel : Panel
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageList1;

        public event EventHandler ButtonPressed;
        int m_origHeight = -1;

        /// <summary>
        /// Setting this does not raise ButtonPressed, and Expand and Collapse store the flag
        /// themselves as well.
        /// </summary>
        public bool Collapsed
        {
            get { return m_collapsed; }
            set
            {
                m_collapsed = value;
                if (m_collapsed)
                {
                    Collapse();
                }
                else
                {
                    Expand();
                }
            }
        }
        private int expandedHeight = 100;
        private int collapsedHeight = 25;

        private int formExpandedHeight = 100;
        private int formCollapsedHeight = 50;
        public int FormExpandedHeight { get { return formExpandedHeight; } set { formExpandedHeight = value; } }
        public int FormCollapsedHeight { get { return formCollapsedHeight; } set { formCollapsedHeight = value; } }

        /// <summary>
        /// The setter reruns the resize logic, so an expanded panel takes the new height at once
        /// while a collapsed one keeps collapsedHeight.
        /// </summary>
        public int ExpandedHeight { get { return expandedHeight; }
        set
        {
            expandedHeight = value;
            hkCollapsePanel_Resize(null, null);
        }
        }
        public Button ExpandCollapseButton;
        public hkCollapsePanel()
        {
            InitializeComponent();
            Enabled = true;
            m_picture = new PictureBox();
            ExpandCollapseButton = new Button();
            ExpandCollapseButton.Text = "";
            ExpandCollapseButton.ImageList = imageList1;
            ExpandCollapseButton.ImageIndex = 0;
            // The foreground matches the background, so any text stays invisible and only the
            // image shows the state.
            ExpandCollapseButton.BackColor = Color.FromArgb(224, 224, 224);
            ExpandCollapseButton.ForeColor = ExpandCollapseButton.BackColor;
            ExpandCollapseButton.TextAlign = ContentAlignment.TopCenter;
            ExpandCollapseButton.FlatStyle = FlatStyle.Flat;

            // The 18x18 button at x=9 sits in the top strip, which the 25-pixel collapsed height
            // keeps visible.
            ExpandCollapseButton.Size = new Size(18, 18);
            ExpandCollapseButton.Location = new Point(9, 0);
            ExpandCollapseButton.Click += new EventHandler(collapseButton_Click);
            ExpandCollapseButton.UseVisualStyleBackColor = false;
            this.Resize += new EventHandler(hkCollapsePanel_Resize);
            Controls.Add(ExpandCollapseButton);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// It is also called with null arguments from ExpandedHeight, and it reads neither
        /// argument. Without a GroupBox child it returns before resizing anything, so the panel
        /// height is left unchanged.
        /// </summary>
        void hkCollapsePanel_Resize(object sender, EventArgs e)
        {
            if (ClientRectangle.Height != 30)
            {
                m_origHeight = ClientRectangle.Height;
            }
            if (m_collapsed)
            {
                GetGroupBox();
                if (m_groupBox == null) return;
                // For example, with a client area 200 wide the group box becomes 190x20 and the
                // panel height becomes 25.
                m_groupBox.Size = new Size(ClientRectangle.Width - 10, collapsedHeight- 5);
                Size = new Size(ClientRectangle.Width, collapsedHeight);
            }
            else
            {
                GetGroupBox();
                if (m_groupBox == null) return;
                m_groupBox.Size = new Size(ClientRectangle.Width - 10, expandedHeight - 5);
                Size = new Size(ClientRectangle.Width, expandedHeight);
            }
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(hkCollapsePanel));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "minus.jpg");
            this.imageList1.Images.SetKeyName(1, "plus.jpg");
            this.ResumeLayout(false);

        }

        PictureBox m_picture;
        GroupBox m_groupBox;
        bool m_collapsed = false;
        /// <summary>
        /// If there are several GroupBox children, the last one in Controls wins. If there are
        /// none, m_groupBox keeps its earlier value.
        /// </summary>
        void GetGroupBox()
        {
            foreach (Control C in Controls)
            {
                if (C is GroupBox)
                {
                    m_groupBox = C as GroupBox;
                }
            }
        }
        void Expand()
        {
            m_collapsed = false;
            ExpandCollapseButton.ImageIndex = 0;
            // This keeps the button drawn above sibling controls such as the group box after the
            // resize.
            ExpandCollapseButton.BringToFront();
            Size = new Size(Size.Width, expandedHeight);
            GetGroupBox();
            if (m_groupBox != null)
            {
                m_groupBox.Size = new Size(Size.Width - 10, expandedHeight - 5);
            }
        }
        void Collapse()
        {
            m_collapsed = true;
            ExpandCollapseButton.ImageIndex = 1;
            ExpandCollapseButton.BringToFront();
            Size = new Size(Size.Width, collapsedHeight);
            GetGroupBox();
            if (m_groupBox != null)
            {
                m_groupBox.Size = new Size(Size.Width - 10, collapsedHeight - 5);
            }

        }
        void collapseButton_Click(object sender, EventArgs e)
        {

            // Image index 0 is set only by Expand, so it marks the expanded state, and the click
            // toggles from the image rather than from m_collapsed.
            if (ExpandCollapseButton.ImageIndex == 0)
            {
                Collapse();
            }
            else
            {
                Expand();
            }
            // Listeners run after the resize, so they see the new Size and Collapsed value.
            if (ButtonPressed != null) ButtonPressed(this, new EventArgs());
        }
    }
}
