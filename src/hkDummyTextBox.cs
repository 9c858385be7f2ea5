/*
 * A text box whose contents only change through the Text property: each assignment is recorded,
 * and every key release writes the recorded value back over anything typed.
 */
using System;
using System.Windows.Forms;

namespace CustomControls
{
    // This is a simple (okay hack) that keeps the text of the edit from
    // being changed by typing.  We store the text and restore it on the
    // next key up.
    public class hkDummyTextBox : TextBox
    {
        protected String m_theText;

        public hkDummyTextBox()
            : base()
        {
        }

        public override String Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                m_theText = value;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);  // To call the delegates.
        }

        /// <summary>
        /// base.OnKeyUp is not called, so KeyUp handlers never run for this control, while KeyDown
        /// and KeyPress handlers still do.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.Text = m_theText;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);  // To call the delegates.
        }
    }
}
