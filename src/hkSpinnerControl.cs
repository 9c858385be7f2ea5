/*
 * Extends NumericUpDown so callers work with an unscaled value while the base control holds that
 * value multiplied by ValueMultiplier; the Value, Minimum and Maximum properties convert on the
 * way in, and OnValueChanged converts base changes back. Two ranges are kept: hard limits in
 * Minimum and Maximum, which clamp every assignment, and a narrower current range, which dragging,
 * relative drag sensitivity and the position bar use, plus a default range and default value to
 * return to. A left press starts either a drag or, over the 17-pixel button column, a repeating
 * step timer. Right-button release on that column resets or narrows things, and release after a
 * drag replays the value change. An invisible child docked over the buttons forwards its mouse
 * events here with translated coordinates. Init sets all ranges, the increment and the value in
 * one call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CustomControls
{
    public class hkSpinnerControl : NumericUpDown
    {
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposes the designer container only when disposing managed resources, then lets the
        /// base finish its own disposal.
        /// </summary>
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
        #endregion

        #region Missed events
        bool m_ignoreOnGotFocus = false;
        #endregion

        #region Overridden functions
        public hkSpinnerControl()
        {
            InitializeComponent();
            if (m_defaultMin == -1 && m_defaultMax == -1)
            {
                m_defaultMin = this.Minimum;
                m_defaultMax = this.Maximum;
            }
            if (m_currentMin == -1 && m_currentMax == -1)
            {
                m_currentMin = this.Minimum;
                m_currentMax = this.Maximum;
            }

            // The invisible child covers the spin buttons: 17 pixels wide, docked right and
            // brought to front, so it is topmost and first in Controls, which is why DrawGraph
            // reads its width from Controls[0]. Its mouse events go to the OnChild handlers, which
            // translate them into this control's coordinates.
            m_dummy = new hkInvisibleControl();
            m_dummy.Width = 17;
            m_dummy.Dock = DockStyle.Right;
            Controls.Add(m_dummy);
            m_dummy.Show();
            m_dummy.BringToFront();

            m_dummy.MouseDown += new MouseEventHandler(OnChildMouseDown);
            m_dummy.MouseMove += new MouseEventHandler(OnChildMouseMove);
            m_dummy.MouseUp += new MouseEventHandler(OnChildMouseUp);
        }

        // The value is kept unconverted here; the base control holds it multiplied by the multiplier
        public decimal Value
        {
            get { return m_nonConvertedValue; }
            // Clamps to the hard limits in unconverted units, then writes the scaled copy to the
            // base; with multiplier 100, setting 0.5 stores 0.5 here and 50 in base.Value.
            // Recording the scaled value lets OnValueChanged tell this write apart from a change
            // that came from the base, such as typed text.
            set
            {
                if (value > Maximum)
                    m_nonConvertedValue = Maximum;
                else if (value < Minimum)
                    m_nonConvertedValue = Minimum;
                else
                    m_nonConvertedValue = value;

                if (m_valueMultiplier != 1)
                    base.Value = m_nonConvertedValue * m_valueMultiplier;
                else
                    base.Value = m_nonConvertedValue;

                m_lastSetConvertedValue = base.Value;
            }
        }

        public decimal Minimum
        {
            get { return m_nonConvertedMinimum; }
            // Stores the hard lower limit unconverted and hands the base the scaled limit, so with
            // multiplier 10 a minimum of -5 becomes -50 in the base.
            set {
                m_nonConvertedMinimum = value;
                base.Minimum = m_nonConvertedMinimum * m_valueMultiplier; 
            }
        }
        public decimal Maximum
        {
            get { return m_nonConvertedMaximum; }
            // Same conversion as Minimum, for the hard upper limit.
            set { 
                m_nonConvertedMaximum = value;
                base.Maximum = m_nonConvertedMaximum * m_valueMultiplier;
            }
        }
        #endregion

        #region Range management
        ///<summary>
        /// Clamps min/max to the range of an Int32.
        ///</summary>    
        public void ClampRangesToInt32(ref int min, ref int max)
        {
            // No-op. The results are already appropriate for Int32 values
        }

        ///<summary>
        /// Clamps min/max to the range of an Int16.
        ///</summary>        
        public void ClampRangesToInt16(ref int min, ref int max)
        {
            // Narrows the pair in place to -32768..32767; bounds already inside are left alone.
            if (min < short.MinValue)
                min = short.MinValue;
            if (max > short.MaxValue)
                max = short.MaxValue;
        }
        ///<summary>
        /// Clamps min/max to the range of an Int8.
        ///</summary>
        public void ClampRangesToInt8(ref int min, ref int max)
        {
            // Narrows the pair in place to -128..127.
            if (min < sbyte.MinValue)
                min = sbyte.MinValue;
            if (max > sbyte.MaxValue)
                max = sbyte.MaxValue;
        }

        ///<summary>
        /// Clamps min/max to the range of a UInt32.
        ///</summary>
        public void ClampRangesToUInt32(ref int min, ref int max)
        {
            // Only the lower bound is raised, to 0; an int can never exceed the UInt32 maximum, so
            // max needs no check.
            if (min < uint.MinValue)
                min = (int)uint.MinValue;
        }

        ///<summary>
        /// Clamps min/max to the range of a UInt16.
        ///</summary>
        public void ClampRangesToUInt16(ref int min, ref int max)
        {
            // Narrows the pair in place to 0..65535.
            if (min < ushort.MinValue)
                min = ushort.MinValue;
            if (max > ushort.MaxValue)
                max = ushort.MaxValue;
        }

        ///<summary>
        /// Clamps min/max to the range of a UInt8.
        ///</summary>
        public void ClampRangesToUInt8(ref int min, ref int max)
        {
            // Narrows the pair in place to 0..255.
            if (min < byte.MinValue)
                min = byte.MinValue;
            if (max > byte.MaxValue)
                max = byte.MaxValue;
        }

        /// <summary>
        /// Every Init overload converts to decimal and ends in the seven-argument decimal version;
        /// missing arguments default to 2 decimal places, a soft range of 0 to 1, hard limits of
        /// -99999 to 99999 and a default value of 0.
        /// </summary>
        public void Init(float val)
        {
            Init((decimal)val, 2, 0, 1, -99999, 99999, 0);
        }

        public void Init(double val)
        {
            Init((decimal)val, 2, 0, 1, -99999, 99999, 0);
        }

        public void Init(decimal val)
        {
            Init(val, 2, 0, 1, -99999, 99999, 0);
        }

        public void Init(float val, int decimalPlaces)
        {
            Init((decimal)val, decimalPlaces, 0, 1, -99999, 99999, 0);
        }
        public void Init(double val, int decimalPlaces)
        {
            Init((decimal)val, decimalPlaces, 0, 1, -99999, 99999, 0);
        }
        public void Init(decimal val, int decimalPlaces)
        {
            Init(val, decimalPlaces, 0, 1, -99999, 99999, 0);
        }

        public void Init(float val, int decimalPlaces, float min, float max)
        {
            Init((decimal)val, decimalPlaces, (decimal)min, (decimal)max, -99999, 99999, 0);
        }
        public void Init(double val, int decimalPlaces, double min, double max)
        {
            Init((decimal)val, decimalPlaces, (decimal)min, (decimal)max, -99999, 99999, 0);
        }
        public void Init(decimal val, int decimalPlaces, decimal min, decimal max)
        {
            Init(val, decimalPlaces, min, max, -99999, 99999, 0);
        }

        public void Init(float val, int decimalPlaces, float min, float max, float hardmin, float hardmax)
        {
            Init((decimal)val, decimalPlaces, (decimal)min, (decimal)max, (decimal)hardmin, (decimal)hardmax, 0);
        }
        public void Init(double val, int decimalPlaces, double min, double max, double hardmin, double hardmax)
        {
            Init((decimal)val, decimalPlaces, (decimal)min, (decimal)max, (decimal)hardmin, (decimal)hardmax, 0);
        }
        public void Init(decimal val, int decimalPlaces, decimal min, decimal max, decimal hardmin, decimal hardmax)
        {
            Init(val, decimalPlaces, min, max, hardmin, hardmax, 0);
        }

        public void Init(float val, int decimalPlaces, float min, float max, float hardmin, float hardmax, float defval)
        {
            Init((decimal)val, decimalPlaces, (decimal)min, (decimal)max, (decimal)hardmin, (decimal)hardmax, (decimal)defval);
        }
        public void Init(double val, int decimalPlaces, double min, double max, double hardmin, double hardmax, double defval)
        {
            Init((decimal)val, decimalPlaces, (decimal)min, (decimal)max, (decimal)hardmin, (decimal)hardmax, (decimal)defval);
        }
        public void Init(decimal val, int decimalPlaces, decimal min, decimal max, decimal hardmin, decimal hardmax, decimal defval)
        {
            // Range validation. Everything is widened to contain the value
            if (val < min)
                min = val;
            if (val > max)
                max = val;
            if (val < hardmin)         // Value should never be outside spinner range,
                hardmin = val;         // but it's possible that sloppy metadata violates
            if (val > hardmax)         // this rule.
                hardmax = val;
            // Hard limits are widened after the soft range so they also enclose it; for val 5, min
            // 0, max 8 and hard -10..3, hardmax first becomes 5 for the value and then 8 for the
            // soft range.
            if (min < hardmin)
                hardmin = min;
            if (max > hardmax)
                hardmax = max;

            // Default and current soft ranges start out equal.
            SensitivityIsRelativeToRange = true;
            DefaultMin = min;
            DefaultMax = max;
            CurrentMin = min;
            CurrentMax = max;
            // Hard limits are set before the value is assigned below, so the clamp in the Value
            // setter already uses them.
            Minimum = hardmin;
            Maximum = hardmax;

            // The increment is one unit in the last shown place, capped at 0.01, so 3 places still
            // step by 0.01.
            switch (decimalPlaces)
            {
                case 0:
                    Increment = 1.0m;
                    break;
                case 1:
                    Increment = 0.1m;
                    break;
                default:
                    Increment = 0.01m;
                    break;
            }
            DecimalPlaces = decimalPlaces;
            // Used to truncate input values that are ints
            m_integerMode = (decimalPlaces == 0);
            
            // Assigned after DecimalPlaces and integer mode are set, since the value change
            // handler reads both.
            Value = val;
            // Only stored; the plain right-click reset clamps it into the current range when used,
            // so a default outside the range is accepted here.
            DefaultValue = defval;
            
        }

        /// <summary>
        /// Each SetRanges overload converts to decimal and forwards to the decimal version.
        /// </summary>
        public void SetRanges(float min, float max, float hardmin, float hardmax, bool clamp)
        {
            SetRanges((decimal)min, (decimal)max, (decimal)hardmin, (decimal)hardmax, clamp);
        }

        public void SetRanges(double min, double max, double hardmin, double hardmax, bool clamp)
        {
            SetRanges((decimal)min, (decimal)max, (decimal)hardmin, (decimal)hardmax, clamp);
        }

        public void SetRanges(decimal min, decimal max, decimal hardmin, decimal hardmax, bool clamp)
        {
            // Inverted pairs collapse to their lower bound, and the soft range is then cut back
            // into the hard limits; min 10, max 5 with hard 0..20 becomes a soft range of 10..10.
            if (max < min)
                max = min;
            if (hardmax < hardmin)
                hardmax = hardmin;
            if (min < hardmin)
                min = hardmin;
            if (max > hardmax)
                max = hardmax;

            // With clamp, the hard limits are applied exactly as passed and the soft bounds are
            // then stretched to include Value; min 2, max 4 with Value 5 gives a current and
            // default range of 2..5.
            if (clamp)
            {
                // The soft ranges are widened to contain the current value
                Minimum = hardmin;
                Maximum = hardmax;
                DefaultMin = CurrentMin = (min <= Value ? min : Value);
                DefaultMax = CurrentMax = (max >= Value ? max : Value);
            }
            else
            {
                // Without clamp, every bound is widened to the current value first so the value
                // never has to move; min 2, max 4, hard 0..4 with Value 5 gives soft 2..5 and hard
                // 0..5.
                if (Value < hardmin)         // Value should never be outside spinner range,
                    hardmin = Value;         // but it's possible that sloppy metadata violates
                if (Value > hardmax)         // this rule.
                    hardmax = Value;
                if (Value < min)
                    min = Value;
                if (Value > max)
                    max = Value;

                Minimum = hardmin;
                Maximum = hardmax;
                DefaultMin = CurrentMin = min;
                DefaultMax = CurrentMax = max;
            }
        }

        /// <summary>
        /// Default soft range, which Ctrl+right-click on the buttons restores after widening it to
        /// include the value.
        /// </summary>
        protected decimal m_defaultMin, m_defaultMax = 1;
        public decimal DefaultMin 
        {
            get
            {
                return m_defaultMin;
            }
            set
            {
                m_defaultMin = value;
            }
        }
        public decimal DefaultMax
        {
            get
            {
                return m_defaultMax;
            }
            set
            {
                m_defaultMax = value;
            }
        }

        /// <summary>
        /// Current soft range: drag results are clamped to it, relative sensitivity is scaled by it
        /// and the bar is drawn against it; OnValueChanged widens it when the value leaves it.
        /// </summary>
        protected decimal m_currentMin, m_currentMax = 1;
        public decimal CurrentMin
        {
            get
            {
                return m_currentMin;
            }
            set
            {
                m_currentMin = value;
            }
        }
        public decimal CurrentMax
        {
            get
            {
                return m_currentMax;
            }
            set
            {
                m_currentMax = value;
            }
        }

        /// <summary>
        /// Value that a plain right-click on the buttons resets to.
        /// </summary>
        private decimal m_defaultValue = 0;
        public decimal DefaultValue
        {
            get { return m_defaultValue; }
            set { m_defaultValue = value; }
        }

        /// <summary>
        /// For example, 350 over a current range of 0..10 gives 35 pixels of drag per unit; with
        /// Ctrl it gives 3.5 pixels per unit.
        /// </summary>
        protected decimal m_sensitivity = 350;
        public decimal Sensitivity // Number of pixels to drag across the range. Ctrl+drag = 10x coarser, alt+drag = 10x finer
        {
            get { return m_sensitivity; }
            set { m_sensitivity = value; }
        }

        /// <summary>
        /// Unconverted copies of the value and hard limits; the base control holds each one
        /// multiplied by m_valueMultiplier.
        /// </summary>
        private decimal m_nonConvertedValue;
        private decimal m_nonConvertedMinimum;
        private decimal m_nonConvertedMaximum = 1;

        protected decimal m_valueMultiplier = 1;

        /// <summary>
        /// This will be used to double check that we're not exceeding the value
        /// by the integers coming in the value change event
        /// </summary>
        protected decimal m_lastSetConvertedValue = decimal.MaxValue;

        /// <summary>
        /// Set only while ValueMultiplier rescales the base limits, so value changes those cause
        /// skip OnValueChanged entirely.
        /// </summary>
        protected bool m_suppressValueChanged = false;

        public decimal ValueMultiplier
        {
            get { return m_valueMultiplier; }
            set
            {
                // Limits are rescaled with change handling suppressed, then the base value is
                // rewritten with it on; OnValueChanged then derives the unconverted value from the
                // scaled one, which gives back the same number unless the base moved it. Switching
                // from 1 to 100 with value 0.5 makes the base value 50.
                if (m_valueMultiplier != value)
                {
                    m_valueMultiplier = value;
                    // need to suppress the value changed event here.
                    m_suppressValueChanged = true;
                    base.Maximum = (m_nonConvertedMaximum * m_valueMultiplier);
                    base.Minimum = (m_nonConvertedMinimum * m_valueMultiplier);
                    m_suppressValueChanged = false;
                    base.Value = (m_nonConvertedValue * m_valueMultiplier);
                    m_lastSetConvertedValue = base.Value;
                }
            }
        }

        /// <summary>
        /// True when no decimal places are shown; OnValueChanged then never adds places.
        /// </summary>
        protected bool m_integerMode = false;

        /// <summary>
        /// The increment matches the last shown place as in Init, then is divided by the
        /// multiplier; 2 places with multiplier 100 gives 0.0001.
        /// </summary>
        public void SetDecimalPlaces(int places)
        {
            DecimalPlaces = places;
            Increment = (decimal)(DecimalPlaces == 0 ? 1 : (DecimalPlaces == 1 ? 0.1 : 0.01));
            if (ValueMultiplier != 1)
                Increment /= ValueMultiplier;
            m_integerMode = (DecimalPlaces == 0);
        }

        /// <summary>
        /// When false, Sensitivity is taken as pixels per unit, whatever the current range.
        /// </summary>
        protected bool m_sensitivityIsRelativeToRange = true;
        public bool SensitivityIsRelativeToRange
        {
            get { return m_sensitivityIsRelativeToRange; }
            set { m_sensitivityIsRelativeToRange = value; }
        }
        #endregion

        #region Mouse management

        /// <summary>
        /// Drag anchor: the position and value that movement is measured from, with -1 meaning no
        /// press in progress. m_originalVal keeps the press-time value for cancel and release.
        /// </summary>
        protected int m_mouseDownX = -1, m_mouseDownY = -1;
        protected decimal m_mouseDownVal = -1, m_originalVal = -1;
        protected int m_slop = 3; // The number of pixels radius to ignore before actually doing anyting on a mouse move
        public int Slop
        {
            get { return m_slop; }
            set { m_slop = value; }
        }
        /// <summary>
        /// Client position of the next move event to skip after the cursor is wrapped; -9999 means
        /// none.
        /// </summary>
        protected Point m_ignorePosition = new Point(-9999, -9999);
        /// <summary>
        /// True from a left press until its release; OnMouseMove only drags while it is set.
        /// </summary>
        protected bool m_spinning = false;
        public bool Spinning
        {
            get { return m_spinning; }
        }

        /// <summary>
        /// True while the original value is being restored on mouse release.
        /// </summary>
        protected bool m_aboutToRelease = false;
        public bool AboutToRelease
        {
            get { return m_aboutToRelease; }
        }

        /// <summary>
        /// Set once the pointer leaves the slop box; it also stops the repeat timer and hover
        /// handling.
        /// </summary>
        protected bool m_gotMouse = false; // true when we've done evil things with mouse messages

        /// <summary>
        /// Modifier keys at the last anchor; any change re-anchors the drag.
        /// </summary>
        protected Keys m_mouseDownKeys = Keys.None;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only activate on left click, right click is reserved for setting ranges
            if (e.Button != MouseButtons.Left)
                return;

            // Every left press starts a spin, so the anchor and original value are recorded
            // whether it lands on the text or on the buttons.
            m_spinning = true;
            m_aboutToRelease = false;
            m_gotMouse = false;
            m_mouseDownX = e.X;
            m_mouseDownY = e.Y;
            m_mouseDownVal = this.Value;
            m_mouseDownKeys = ModifierKeys;
            m_originalVal = Value;

            // The right 17 pixels are the button column, the same width as the dummy. The upper
            // half steps up and the lower half steps down, and the timer takes its first step at
            // once; presses elsewhere go to the base so text editing works.
            if (e.X >= Width - 17)
            {
                if (e.Y >= Height / 2)
                    m_incrementing = false;
                else
                    m_incrementing = true;
                StartTimer();
            }
            else
            {
                base.OnMouseDown(e);
            }
        }

        // Handles the drag-to-change behaviour
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // With no left press in progress, the base handles the move normally.
            if (!m_spinning)
            {
                base.OnMouseMove(e);
                return;
            }

            // Ignore fake mouse move events caused by wrapping the mouse cursor
            if (m_ignorePosition.X == e.X && m_ignorePosition.Y == e.Y)
            {
                // The marker is cleared so that only the one synthetic event is dropped.
                m_ignorePosition.X = -9999;
                m_ignorePosition.Y = -9999;
                base.OnMouseMove(e);
                return;
            }

            // The box is strict, so with slop 3, moves of up to 2 pixels from the press in each
            // direction do nothing, and the drag begins at 3.
            if (!m_gotMouse)
            {
                // Don't drag until the mouse has been moved outside the slop area
                if (e.X > m_mouseDownX - m_slop && e.X < m_mouseDownX + m_slop &&
                    e.Y > m_mouseDownY - m_slop && e.Y < m_mouseDownY + m_slop)
                {
                    base.OnMouseMove(e);
                    return;
                }

                // This forces mouse-down to generate a click, but
                // without generating its own mouse move event!
                m_gotMouse = true;
                // Re-anchoring at the pointer keeps the slop distance from jumping the value when
                // the drag begins.
                m_mouseDownX = e.X;
                m_mouseDownY = e.Y;
                m_mouseDownVal = this.Value;
                base.OnMouseUp(e);

                // Suppress NumericUpDown's default mouse cursor behaviour
                Cursor.Current = Cursors.SizeNS;
                Cursor.Show();
            }

            // Ctrl and alt change the sensitivity, so readjust the initial value if those change
            if (ModifierKeys != m_mouseDownKeys)
            {
                // Re-anchoring makes a new sensitivity apply only to movement from here on, so
                // pressing Ctrl mid-drag does not rescale the distance already dragged.
                m_mouseDownX = e.X;
                m_mouseDownY = e.Y;
                m_mouseDownVal = this.Value;
                m_mouseDownKeys = ModifierKeys;
            }

            // sens is pixels per unit of value; Ctrl divides it by 10 so the value moves faster,
            // and Alt multiplies it by 10. Only an exact single modifier counts, so Ctrl+Alt uses
            // the plain setting.
            decimal sens;
            if (ModifierKeys == Keys.Control)
                sens = m_sensitivity / 10;
            else if (ModifierKeys == Keys.Alt)
                sens = m_sensitivity * 10;
            else
                sens = m_sensitivity;
            // A current range narrower than 0.0001 is treated as absent, which keeps sensitivity
            // absolute and avoids dividing by a zero width.
            if (m_sensitivityIsRelativeToRange && (m_currentMin + 0.0001m) <= m_currentMax)
                sens /= (m_currentMax - m_currentMin);

            // Up and right both raise the value and their effects add; with sens 35, moving 70
            // pixels up and 35 left gives +2 - 1 = +1 from the anchor value.
            decimal newVal = m_mouseDownVal + (m_mouseDownY - e.Y) / sens + (e.X - m_mouseDownX) / sens;

            // Keep the value within the current range and re-anchor the drag at the limits
            if (newVal < m_currentMin)
            {
                // At a limit the anchor moves to the pointer, so reversing direction changes the
                // value at once instead of first undoing the overshoot.
                this.Value = m_currentMin;
                m_mouseDownX = e.X;
                m_mouseDownY = e.Y;
                m_mouseDownVal = m_currentMin;
            }
            else if (newVal > m_currentMax)
            {
                this.Value = m_currentMax;
                m_mouseDownX = e.X;
                m_mouseDownY = e.Y;
                m_mouseDownVal = m_currentMax;
            }
            else
                this.Value = newVal;
            // Drawn here as well because a value held at a limit is set to the same number, which
            // raises no value change to redraw it.
            DrawGraph();

            // Use hkScreenUtils to wrap the mouse position
            Point screenMouse = PointToScreen(new Point(e.X, e.Y));
            // If the call returns true, the point it leaves in screenMouse is remembered in client
            // terms so its move event is skipped, and the anchor moves there so the jump adds
            // nothing to the value.
            if (hkScreenUtils.WrapMouseToScreen(ref screenMouse))
            {
                Point relativeMouse = PointToClient(screenMouse);
                m_ignorePosition.X = relativeMouse.X;
                m_ignorePosition.Y = relativeMouse.Y;
                m_mouseDownX = relativeMouse.X;
                m_mouseDownY = relativeMouse.Y;
                m_mouseDownVal = this.Value;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Swallowed here and never passed to the base handler; Alt is also the fine-drag
            // modifier.
            if (e.KeyCode == Keys.Menu) // alt
            {
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);

            // Try to move focus off of the control if enter has been pressed
            if (e.KeyCode == Keys.Enter && Parent != null)
            {
                // Give focus to the first ancestor that accepts it
                bool found = false;
                // Walks up from the parent; Focus returns false for ancestors that cannot take
                // focus, and reaching the top ends the search with focus unchanged.
                Control control = this;
                while (!found)
                {
                    control = control.Parent;
                    if (control == null)
                        return;

                    found = control.Focus();
                }
            }
        }

        /// <summary>
        /// While spinning, message 533 puts the arrow cursor back in place of the drag cursor; the
        /// message still goes on to the base.
        /// </summary>
        protected override void WndProc(ref Message message)
        {
            // Clean up after ourselves
            if (message.Msg == 533 && m_spinning)
            {
                Cursor.Current = Cursors.Arrow;
                Cursor.Show();
            }

            base.WndProc(ref message);
        }

        // surpress hovering messages because they mess with the tooltip
        protected override void OnMouseHover(EventArgs e)
        {
            if (!m_gotMouse)
                base.OnMouseHover(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The repeat timer stops on any button release, including releases that do nothing
            // else.
            StopTimer();

            base.OnMouseUp(e);

            // Right mouse up on the buttons resets the range on the controls
            if (!m_spinning && e.Button == MouseButtons.Right && e.X >= Width - 17)
            {
                // Set the most restrictive ranges that still contain the value
                if (ModifierKeys == Keys.Control)
                {
                    m_currentMin = (Value < m_defaultMin ? Value : m_defaultMin);
                    m_currentMax = (Value > m_defaultMax ? Value : m_defaultMax);
                }
                // Set the current min or max to the current value
                else if (ModifierKeys == Keys.Alt)
                {
                    // Alt+right-click on the lower button makes the value the new floor, and on
                    // the upper button the new ceiling.
                    if (e.Y >= Height / 2)
                        m_currentMin = Value;
                    else
                        m_currentMax = Value;
                }
                // Reset the value to the default, kept within the current range
                else
                {
                    // With a current range of 0..10 and default value 15, the reset gives 10.
                    if (m_defaultValue < m_currentMin)
                        Value = m_currentMin;
                    else if (m_defaultValue > m_currentMax)
                        Value = m_currentMax;
                    else
                        Value = m_defaultValue;
                }
                this.Invalidate();
            }


            // A right press never starts a spin, so a spin is only active here if a left press
            // started it; the rest of the method ends that spin.
            if (!m_spinning)
                return;

            // Releasing the right button during a spin cancels it by restoring the press-time
            // value, which also becomes the final value below.
            if (e.Button == MouseButtons.Right)
            {
                Value = m_originalVal;
                this.Invalidate();
            }
            
            // Reset the input settings to their original state, but preserve the old value for the mouse up
            decimal newVal = Value;

            // The final value is parked in newVal, the press-time value is restored with
            // AboutToRelease true, and the final value is set again with Spinning false; when the
            // two differ, ValueChanged handlers therefore see one last change from the original to
            // the final value after the drag's intermediate ones.
            m_spinning = true;

            // Value has to be set back to m_originalVal before m_spinning is set back to false.

            m_aboutToRelease = true;
            Value = m_originalVal;
            m_spinning = false;
            m_aboutToRelease = false;

            Value = newVal;

            // Clears the press state back to its idle markers and releases capture.
            m_spinning = false;
            m_aboutToRelease = false;
            m_gotMouse = false;
            m_mouseDownX = -1;
            m_mouseDownY = -1;
            m_mouseDownVal = -1;
            m_mouseDownKeys = Keys.None;
            m_originalVal = -1;
            Capture = false; // Capture isn't false for non-focused controls
            Cursor.Current = Cursors.Arrow;
            Cursor.Show();
        }
        #endregion

        #region mouse timer
        // Timer stuff for holding down the mouse button for a little while
        // auto-increments and decrements it, for precise value setting
        protected System.Windows.Forms.Timer m_timer;
        /// <summary>
        /// True when the held button increments the value, false when it decrements it.
        /// </summary>
        protected bool m_incrementing = false;
        protected hkInvisibleControl m_dummy;
        
        /// <summary>
        /// Each press restarts at 500 ms and takes one step at once; that step already shortens the
        /// interval, so later steps come 400, 300, 200 and 100 ms apart and then every 50 ms.
        /// </summary>
        protected void StartTimer()
        {
            if (m_timer == null)
            {
                // Created on first use and reused afterwards, so the tick handler is attached only
                // once.
                m_timer = new System.Windows.Forms.Timer();
                m_timer.Tick += new EventHandler(OnTimerTick);
            }
            m_timer.Interval = 500;
            m_timer.Start();
            OnTimerTick(this, null);
        }

        protected void StopTimer()
        {
            if (m_timer != null)
                m_timer.Stop();
        }

        private void OnTimerTick(object obj, EventArgs ea)
        {
            // Once a drag has taken over the press, stepping stops.
            if (m_gotMouse)
            {
                StopTimer();
                return;
            }

            if (m_timer.Interval - 100 < 50)
                m_timer.Interval = 50;
            else
                m_timer.Interval -= 100;

            // Steps work on the unconverted value and the hard limits; a step that would cross a
            // limit is dropped rather than clamped, so with Maximum 1, value 0.995 and increment
            // 0.01 the value stays at 0.995.
            decimal newVal = this.Value;
            // Calculate the new value
            if (m_incrementing)
                newVal += this.Increment;
            else
                newVal -= this.Increment;

            // Validate it, since the base control doesn't do that right
            if (newVal >= this.Minimum && newVal <= Maximum)
                this.Value = newVal;
            // Repaints at once so each step shows while the button is held.
            Update();
        }

        // The mouse wheel does not change the value
        protected override void OnMouseWheel(MouseEventArgs e) { }
        #endregion

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            // Set the value if the contents of the text field changed,
            // reset the text if it's invalid
            try
            {
                // The text shows the scaled base value, so it is divided back; with multiplier
                // 100, typed text of 50 stores 0.5.
                decimal num = Decimal.Parse(this.Text);
                if (num != base.Value)
                {
                    m_nonConvertedValue = num / m_valueMultiplier;
                    m_lastSetConvertedValue = num;
                }
            }
            catch (FormatException)
            {
                // Text that does not parse is replaced by the base value's text.
                Text = base.Value.ToString();
            }
        }

        /// <summary>
        /// Reroutes mouse messages that happen on top of the dummy to this control.
        /// </summary>
        protected void OnChildMouseDown(object sender, MouseEventArgs e)
        {
            // Child control already deleted
            if (m_dummy == null)
                return;

            // Event coordinates are relative to the dummy, so its Left and Top are added; a press
            // 5 pixels into it arrives as Left + 5, which the button-column test in OnMouseDown
            // then recognises.
            MouseEventArgs newE = new MouseEventArgs(e.Button, e.Clicks, (m_dummy.Left + e.X), (m_dummy.Top + e.Y), e.Delta);
            this.OnMouseDown(newE);
        }
        protected void OnChildMouseMove(object sender, MouseEventArgs e)
        {
            // Child control already deleted
            if (m_dummy == null)
                return;

            // Same translation for moves, so drags that start on the buttons keep working.
            MouseEventArgs newE = new MouseEventArgs(e.Button, e.Clicks, (m_dummy.Left + e.X), (m_dummy.Top + e.Y), e.Delta);
            this.OnMouseMove(newE);
        }
        protected void OnChildMouseUp(object sender, MouseEventArgs e)
        {
            // Child control already deleted
            if (m_dummy == null)
                return;

            MouseEventArgs newE = new MouseEventArgs(e.Button, e.Clicks, (m_dummy.Left + e.X), (m_dummy.Top + e.Y), e.Delta);
            this.OnMouseUp(newE);
        }


        /// <summary>
        /// Used to allow the dummy control to redirect events to this function.
        /// </summary>
        public void DoOnMouseDown(MouseEventArgs e)
        {
            // These wrappers run the protected handlers of the same name from outside the class.
            OnMouseDown(e);
        }
        public void DoOnMouseMove(MouseEventArgs e)
        {
            OnMouseMove(e);
        }
        public void DoOnKeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
        }
        public void DoWndProc(ref Message message)
        {
            WndProc(ref message);
        }
        public void DoOnMouseHover(EventArgs e)
        {
            OnMouseHover(e);
        }
        public void DoOnMouseUp(MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        #region Graph Functions

        // Draw the bar showing the value within the current range
        protected bool m_showGraph = true;
        
        public bool ShowGraph
        {
            get { return m_showGraph; }
            set { m_showGraph = value; }
        }

        protected void DrawGraph()
        {
            if (m_showGraph)
            {
                // Skip ranges that are too large or empty
                if ((m_currentMax - m_currentMin) > 100000 || (m_currentMin + 0.0001m) > m_currentMax)
                    return;

                // Position of the value within the current range, from 0 to 1
                decimal percent = (Value - m_currentMin) / (m_currentMax - m_currentMin);

                // Now calculate it as a number of pixels
                int dummySize = Controls[0].Width;
                // Controls[0] is the dummy brought to front in the constructor; with Width 100 and
                // a 17-pixel dummy the bar spans 82 pixels, and value 2.5 in 0..10 fills 20 of
                // them.
                int totalWidth = ClientSize.Width - dummySize - 1;
                int filled = (int)(percent * totalWidth);

                // The client area is used, since under Mono the border lies outside it.
                // Drawn straight onto the window outside a paint pass, so it is repeated after
                // each paint and value change. The filled part is an orange strip 2 pixels high;
                // the rest gets a white line above a line in the panel colour along the bottom
                // edge.
                Graphics g = CreateGraphics();
                Brush orangeBrush = new SolidBrush(Color.Orange);
                Brush whiteBrush = new SolidBrush(Color.White);
                Brush panelBrush = new SolidBrush(Color.FromArgb(127, 157, 185));
                g.FillRectangle(orangeBrush, 1, ClientSize.Height - 2, filled - 1, 2);
                g.FillRectangle(whiteBrush, filled + 1, ClientSize.Height - 2, totalWidth - filled - 1, 1);
                g.FillRectangle(panelBrush, filled + 1, ClientSize.Height - 1, totalWidth - filled - 1, 1);
                g.Dispose();
                orangeBrush.Dispose();
                whiteBrush.Dispose();
                panelBrush.Dispose();
            }
        }

        protected override void OnValueChanged(EventArgs e)
        {
            // Skips everything, the base event included, while ValueMultiplier rescales.
            if (m_suppressValueChanged)
                return;

            // base.OnValueChanged will truncate the base Value to integer if required.
            // "Revert" our non-converted value to ensure that it is not in error.
            // This does mean that if we have converted values that do result in non-integers,
            // they will NOT be accepted. 
            if (m_lastSetConvertedValue != base.Value)
            {
                // With multiplier 10 and a base value of 37, the unconverted value becomes 3.7.
                m_lastSetConvertedValue = base.Value;
                m_nonConvertedValue =  base.Value / m_valueMultiplier;
            }

            base.OnValueChanged(e);

            // The current range grows to include a value from typed text or the timer, which can
            // pass it as far as the hard limits.
            decimal val = this.Value;

            // Update current min/max
            if (val < m_currentMin)
                m_currentMin = val;
            else if (val > m_currentMax)
                m_currentMax = val;

            // Increase the number of decimal places if the value has more than the allowed amount.
            if (!m_integerMode)
            {
                // Places are counted from the decimal text; 0.125 shown with 2 places gets 3, and
                // a value needing 10 or more places leaves DecimalPlaces unchanged.
                string str = val.ToString(CultureInfo.InvariantCulture);
                int loc = str.IndexOf('.');
                if (loc >= 0)
                {
                    int len = str.Length - (loc + 1);
                    if (len > DecimalPlaces && len < 10) // Limit it to 10 decimal places
                        DecimalPlaces = len;
                }
            }

            this.Update();
            DrawGraph();
        }

        public void ShowColoredBG()
        {
            // Light red background; ShowPlainBG restores white.
            BackColor = Color.FromArgb(255, 225, 225);
        }

        public void ShowPlainBG()
        {
            BackColor = Color.FromArgb(255, 255, 255);
        }

        #endregion

        #region Paint Events
        protected override void OnPaint(PaintEventArgs pea)
        {
            // The bar is drawn over the base's painting on every paint.
            base.OnPaint(pea);
            DrawGraph();
        }
        #endregion

        private delegate void SelectAllInvoke();
    }
}
