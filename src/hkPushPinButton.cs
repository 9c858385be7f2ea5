/*
 * A flat, borderless toggle button that switches between two pin images from the project
 * resources. A click flips the state and refreshes the image, while the Checked property sets
 * state and image together without raising Click. Text always reads back as empty and is stored as
 * empty, so only the image shows.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace CustomControls
{
    public class hkPushPinButton : Button
    {
        protected bool m_checked;

        public hkPushPinButton()
            : base()
        {
            InitializeComponent();
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            TabStop = false;
            // Shows the unpinned image at start, since m_checked begins false.
            UpdateImage();
        }

        protected void UpdateImage()
        {
            if (m_checked)
            {
                Image = Properties.Resources.pushPinIn;
            }
            else
            {
                Image = Properties.Resources.pushPinOut;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // Click handlers run inside base.OnClick, before the toggle, so they still see the
            // previous Checked value.
            base.OnClick(e);
            m_checked = !m_checked;
            UpdateImage();
        }

        /// <summary>
        /// Any assigned text is replaced by an empty string, so only the image is drawn.
        /// </summary>
        public override String Text
        {
            get
            {
                return "";
            }
            set
            {
                base.Text = "";
            }
        }

        public bool Checked
        {
            get
            {
                return m_checked;
            }
            set
            {
                // The image is swapped only when the state actually changes; assigning the current
                // value does nothing.
                if (value)
                {
                    if (value != m_checked)
                    {
                        Image = Properties.Resources.pushPinIn;
                        m_checked = true;
                    }
                }
                else
                {
                    if (value != m_checked)
                    {
                        Image = Properties.Resources.pushPinOut;
                        m_checked = false;
                    }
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
        }

        #endregion
    }
}
