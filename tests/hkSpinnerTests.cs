/*
 * hkSpinnerControl: dragging over its spin buttons, the repeat step, the right-click reset, the
 * graph bar and the range rules under them; and hkScreenUtils.WrapMouseToScreen at each edge.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace CustomControls.Tests
{
    /// <summary>
    /// The spinner is the one ExampleForm set up with a value of 0.5, a drag range of 0 to 1, a
    /// hard range of -10 to 10 and a reset value of 0.25.
    /// </summary>
    [TestFixture]
    public class hkSpinnerTests : hkTestBase
    {
        hkSpinnerControl m_spinner;
        Control m_strip;

        [SetUp]
        public void FindSpinner()
        {
            m_spinner = Find<hkSpinnerControl>();
            // The first child is the strip laid over the spin buttons, which receives the mouse
            // events.
            m_strip = m_spinner.Controls[0];
        }

        /// <summary>
        /// Raises a mouse event on the strip over the spin buttons, as the windowing system does.
        /// </summary>
        void Strip(string handler, MouseButtons button, int y)
        {
            // x is fixed at 5 in the strip's coordinates; only y and the button vary.
            Call(m_strip, handler, Mouse(button, 5, y));
        }

        [Test]
        public void DragOverTheButtonsChangesTheValueAndRightClickResets()
        {
            Show();
            Assert.IsInstanceOf<hkInvisibleControl>(m_strip);
            // The strip is expected to start 17 pixels in from the right of the client area, over
            // the spin buttons.
            Assert.AreEqual(m_spinner.ClientSize.Width - 17, m_strip.Left);
            Strip("OnMouseDown", MouseButtons.Left, 15);
            // A press at y 15 makes a single step, from 0.5 to 0.49.
            Assert.AreEqual(0.49m, m_spinner.Value);
            Strip("OnMouseMove", MouseButtons.Left, 25);
            Strip("OnMouseMove", MouseButtons.Left, 60);
            Strip("OnMouseUp", MouseButtons.Left, 60);
            // Dragging from y 25 down to y 60 brings the value to 0.39, and the release reports it
            // and ends spinning.
            Assert.AreEqual(0.39m, m_spinner.Value);
            Assert.AreEqual("spinner: 0.39", Form.Status.Text);
            Assert.IsFalse(m_spinner.Spinning);

            Strip("OnMouseUp", MouseButtons.Right, 5);
            // A right-button release when no drag is in progress restores the reset value 0.25.
            Assert.AreEqual(0.25m, m_spinner.Value);
        }

        [Test]
        public void DragStopsAtTheCurrentRangeAndRightReleaseCancels()
        {
            Show();
            Strip("OnMouseDown", MouseButtons.Left, 15);
            Strip("OnMouseMove", MouseButtons.Left, 25);
            Strip("OnMouseMove", MouseButtons.Left, 400);
            // A long drag down stops at 0, the low end of the drag range, although the hard
            // minimum is -10.
            Assert.AreEqual(0m, m_spinner.Value);
            Strip("OnMouseUp", MouseButtons.Right, 400);
            // A right release during a drag restores 0.5, the value before the drag, not the reset
            // value.
            Assert.AreEqual(0.5m, m_spinner.Value);
        }

        [Test]
        public void RepeatStepIsDroppedAtTheHardLimitAndResetStaysInRange()
        {
            // The reset value of 15 lies outside the hard range 0 to 1; DecimalPlaces becomes 3
            // because 0.995 has three decimals, even though 2 is passed.
            m_spinner.Init(0.995m, 2, 0m, 1m, 0m, 1m, 15m);
            Assert.AreEqual(3, m_spinner.DecimalPlaces);
            // A step up from 0.995 at y 2 would pass the hard maximum of 1, so the value is
            // expected to stay put.
            Strip("OnMouseDown", MouseButtons.Left, 2);
            Strip("OnMouseUp", MouseButtons.Left, 2);
            Assert.AreEqual(0.995m, m_spinner.Value);
            Strip("OnMouseUp", MouseButtons.Right, 2);
            // The reset value 15 is clamped to the hard maximum of 1.
            Assert.AreEqual(1m, m_spinner.Value);
        }

        [Test]
        public void GraphBarShowsTheValueWithinTheCurrentRange()
        {
            Show();
            // 2 means the bar ends around the middle, matching 0.5 within the range 0 to 1.
            Assert.AreEqual(2, OrangeAlongTheBottom());
            m_spinner.ShowGraph = false;
            m_spinner.Refresh();
            Pump();
            Assert.AreEqual(0, OrangeAlongTheBottom());
        }

        /// <summary>
        /// 0 for no bar, 1 when only its first half is orange, 2 when half the width is filled.
        /// </summary>
        int OrangeAlongTheBottom()
        {
            // The pixels are copied from the screen, so the spinner must be shown and painted
            // first.
            Rectangle r = m_spinner.RectangleToScreen(m_spinner.ClientRectangle);
            using (Bitmap bmp = new Bitmap(r.Width, r.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.CopyFromScreen(r.Location, Point.Empty, r.Size);
                }
                Func<int, bool> orange = x => bmp.GetPixel(x, r.Height - 2).ToArgb() == Color.Orange.ToArgb();
                // The bar area leaves out 18 pixels for the buttons; with a width of 120, half is
                // 51 and the far probe is at x 55.
                int half = (m_spinner.Width - 18) / 2;
                // Orange at x 3 but not at half + 4 gives 2, and orange at both gives 1.
                return !orange(3) ? 0 : orange(half + 4) ? 1 : 2;
            }
        }

        [Test]
        public void InitWidensTheRangesAroundTheValue()
        {
            // The hard maximum of 3 is below the drag maximum of 8, so it is widened to 8; with 0
            // passed second, the increment becomes 1.
            m_spinner.Init(5m, 0, 0m, 8m, -10m, 3m, 0m);
            Assert.AreEqual(-10m, m_spinner.Minimum);
            Assert.AreEqual(8m, m_spinner.Maximum);
            Assert.AreEqual(8m, m_spinner.CurrentMax);
            Assert.AreEqual(1m, m_spinner.Increment);

            // With only a value and a second number, the drag range becomes 0 to the value, the
            // hard maximum 99999 and the increment 0.01.
            m_spinner.Init(12.5, 3);
            Assert.AreEqual(0m, m_spinner.DefaultMin);
            Assert.AreEqual(12.5m, m_spinner.DefaultMax);
            Assert.AreEqual(99999m, m_spinner.Maximum);
            Assert.AreEqual(0.01m, m_spinner.Increment);
        }

        [Test]
        public void SetRangesClampsOrWidensToTheValue()
        {
            m_spinner.Init(5m, 2, 0m, 10m, 0m, 10m, 0m);
            // The value 5 lies outside the new drag range 2 to 4, so its top is widened to 5 while
            // the hard range becomes 0 to 20.
            m_spinner.SetRanges(2m, 4m, 0m, 20m, true);
            Assert.AreEqual(2m, m_spinner.CurrentMin);
            Assert.AreEqual(5m, m_spinner.CurrentMax);
            Assert.AreEqual(20m, m_spinner.Maximum);

            // With false the ranges are stored as defaults; the default and hard maxima of 4 are
            // both widened to the value 5.
            m_spinner.SetRanges(2.0, 4.0, 0.0, 4.0, false);
            Assert.AreEqual(5m, m_spinner.DefaultMax);
            Assert.AreEqual(5m, m_spinner.Maximum);

            // A minimum above the maximum is swapped, so 10 and 5 become 5 to 10.
            m_spinner.SetRanges(10f, 5f, 0f, 20f, true);
            Assert.AreEqual(5m, m_spinner.CurrentMin);
            Assert.AreEqual(10m, m_spinner.CurrentMax);
        }

        [Test]
        public void ClampRangesNarrowToEachIntegerType()
        {
            // Each clamp only narrows, so values already inside the type's range stay unchanged.
            int min = int.MinValue, max = int.MaxValue;
            m_spinner.ClampRangesToInt32(ref min, ref max);
            Assert.AreEqual(new[] { int.MinValue, int.MaxValue }, new[] { min, max });
            m_spinner.ClampRangesToUInt32(ref min, ref max);
            Assert.AreEqual(new[] { 0, int.MaxValue }, new[] { min, max });
            m_spinner.ClampRangesToUInt16(ref min, ref max);
            Assert.AreEqual(new[] { 0, 65535 }, new[] { min, max });
            m_spinner.ClampRangesToUInt8(ref min, ref max);
            Assert.AreEqual(new[] { 0, 255 }, new[] { min, max });
            min = -100000;
            // Only the minimum is pulled up to -32768; the maximum of 255 already fits in Int16
            // and is kept.
            m_spinner.ClampRangesToInt16(ref min, ref max);
            Assert.AreEqual(new[] { -32768, 255 }, new[] { min, max });
            m_spinner.ClampRangesToInt8(ref min, ref max);
            Assert.AreEqual(new[] { -128, 127 }, new[] { min, max });
        }

        [Test]
        public void ValueMultiplierScalesTheBaseValueAndBack()
        {
            // Viewed as a NumericUpDown, Value is the base property, which the spinner's own Value
            // hides because NumericUpDown.Value is not virtual.
            NumericUpDown scaled = m_spinner;
            m_spinner.ValueMultiplier = 100;
            // The base holds the value times the multiplier: 0.5 × 100 = 50, and the minimum -10 ×
            // 100 = -1000.
            Assert.AreEqual(50m, scaled.Value);
            Assert.AreEqual(-1000m, scaled.Minimum);
            Assert.AreEqual(0.5m, m_spinner.Value);
            scaled.Value = 37;
            // Setting 37 through the base reads back as 37 / 100 = 0.37.
            Assert.AreEqual(0.37m, m_spinner.Value);
            m_spinner.Value = 0.125m;
            Assert.AreEqual(3, m_spinner.DecimalPlaces);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes a comma as the decimal separator, so the decimal count must not depend
            // on the culture; the old culture is restored before the assertion so that a failure
            // cannot leave it set for later tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            m_spinner.Value = 0.1255m;
            Thread.CurrentThread.CurrentCulture = culture;
            Assert.AreEqual(4, m_spinner.DecimalPlaces);
        }

        [Test]
        public void WrapMouseToScreenJumpsToTheOppositeEdge()
        {
            Rectangle s = Screen.PrimaryScreen.Bounds;
            // A point 5 pixels from an edge wraps to 20 pixels inside the opposite edge, and the
            // cursor is moved there as well.
            Point[] from = { new Point(s.Left + 5, 100), new Point(s.Right - 5, 100), new Point(100, s.Top + 5), new Point(100, s.Bottom - 5) };
            Point[] to = { new Point(s.Right - 20, 100), new Point(s.Left + 20, 100), new Point(100, s.Bottom - 20), new Point(100, s.Top + 20) };
            for (int i = 0; i < from.Length; i++)
            {
                Point pt = from[i];
                Assert.IsTrue(hkScreenUtils.WrapMouseToScreen(ref pt));
                Assert.AreEqual(to[i], pt);
                Assert.AreEqual(to[i], Cursor.Position);
            }
            // A point well inside the screen and one already beyond its right edge are both left
            // unwrapped, and the call returns false.
            Point inside = new Point(100, 100), outside = new Point(s.Right + 50, 100);
            Assert.IsFalse(hkScreenUtils.WrapMouseToScreen(ref inside));
            Assert.IsFalse(hkScreenUtils.WrapMouseToScreen(ref outside));
            Assert.AreEqual(new Point(100, 100), inside);
        }
    }
}
