/*
 * The painted buttons, panels, labels, the ease curve, the collapse panel and the text boxes with
 * an ellipsis button, each as the example program puts it on its form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NUnit.Framework;

namespace CustomControls.Tests
{
    /// <summary>
    /// Each test works on the control that ExampleForm placed, so the colours, texts and sizes it
    /// asserts come from the form's constructor.
    /// </summary>
    [TestFixture]
    public class hkControlTests : hkTestBase
    {
        [Test]
        public void ButtonPaintsGradientHoverAndPressedLooksAndStillClicks()
        {
            Show();
            hkButton button = Find<hkButton>();
            // The lambda takes a fresh snapshot on each call and samples a quarter of the way
            // across and 4 pixels above the bottom, so it reflects the look at that moment.
            Func<Color> middle = () => Snap(button).GetPixel(button.Width / 4, button.Height - 4);
            Bitmap normal = Snap(button);
            // The top of the face is expected to be brighter than the bottom, which shows that a
            // vertical gradient was drawn.
            Assert.Greater(normal.GetPixel(button.Width / 4, 3).GetBrightness(), normal.GetPixel(button.Width / 4, button.Height - 4).GetBrightness());
            // The hover, press and release handlers are raised in turn at (5, 5) with the left
            // button.
            Call(button, "OnMouseEnter", EventArgs.Empty);
            Color hover = middle();
            Call(button, "OnMouseDown", Mouse(MouseButtons.Left, 5, 5));
            Color pressed = middle();
            Call(button, "OnMouseUp", Mouse(MouseButtons.Left, 5, 5));
            // Hover must differ from normal and pressed from hover, and after release the sample
            // must match the normal look again even though the mouse never left.
            Assert.AreNotEqual(normal.GetPixel(button.Width / 4, button.Height - 4), hover);
            Assert.AreNotEqual(hover, pressed);
            Assert.AreEqual(normal.GetPixel(button.Width / 4, button.Height - 4), middle());

            // Clearing the text must change the image, which proves the text was drawn on the
            // face.
            button.Text = "";
            Assert.AreNotEqual(ImageBytes(normal), ImageBytes(Snap(button)));
            // PerformClick runs the form's own Click handler, so the report shows that the custom
            // painting still lets clicks through.
            button.PerformClick();
            Assert.AreEqual("hkButton clicked", Form.Status.Text);
        }

        [Test]
        public void CheckBoxPaintsMultiEditErrorMark()
        {
            Show();
            hkCheckBox check = Find<hkCheckBox>();
            // The same pixel is read with the mark on and then off.
            Color marked = Snap(check).GetPixel(6, 8);
            check.ShowMultiEditError = false;
            Color plain = Snap(check).GetPixel(6, 8);
            // A larger red minus green at that pixel means it is redder, so the mark adds red
            // there.
            Assert.Greater(marked.R - marked.G, plain.R - plain.G);
        }

        [Test]
        public void ToggleButtonStaysPressedWhileChecked()
        {
            Show();
            hkToggleButton toggle = Find<hkToggleButton>();
            Assert.AreEqual(Appearance.Button, toggle.Appearance);
            string up = ImageBytes(Snap(toggle));
            // Each OnClick flips Checked, and the checked look is painted from a BackgroundImage.
            Call(toggle, "OnClick", EventArgs.Empty);
            Assert.IsTrue(toggle.Checked);
            Assert.AreNotEqual(up, ImageBytes(Snap(toggle)));
            Assert.IsNotNull(toggle.BackgroundImage);
            Call(toggle, "OnClick", EventArgs.Empty);
            Assert.IsFalse(toggle.Checked);
            // The background is painted before OnPaint swaps the image, so the next paint shows it.
            Snap(toggle);
            Assert.AreEqual(up, ImageBytes(Snap(toggle)));
            Assert.IsNull(toggle.BackgroundImage);
        }

        [Test]
        public void HatchButtonIsHatchedOnlyWhileDisabled()
        {
            Show();
            hkHatchButton hatch = Find<hkHatchButton>();
            Bitmap disabled = Snap(hatch);
            // Two neighbouring pixels differ only if a pattern is drawn; a flat disabled face
            // would give equal values.
            Assert.AreNotEqual(disabled.GetPixel(4, 5), disabled.GetPixel(5, 5));
            hatch.Enabled = true;
            // The snapshot makes a paint run first, because the BackgroundImage and ForeColor are
            // only checked after one.
            Snap(hatch);
            Assert.IsNull(hatch.BackgroundImage);
            Assert.AreEqual(Color.Black, hatch.ForeColor);
        }

        [Test]
        public void PushPinButtonTogglesAndSwapsImageOnEachClick()
        {
            Show();
            hkPushPinButton pin = Find<hkPushPinButton>();
            // One pixel of the image identifies which of the two push-pin pictures is showing; the
            // cast assumes Image holds a Bitmap.
            Color unpinned = ((Bitmap)pin.Image).GetPixel(8, 8);
            pin.PerformClick();
            Assert.IsTrue(pin.Checked);
            Assert.AreEqual("pinned: True", Form.Status.Text);
            Assert.AreNotEqual(unpinned, ((Bitmap)pin.Image).GetPixel(8, 8));
            pin.PerformClick();
            Assert.IsFalse(pin.Checked);
            // A second click must bring back exactly the first picture.
            Assert.AreEqual(unpinned, ((Bitmap)pin.Image).GetPixel(8, 8));
        }

        [Test]
        public void LabelAndPanelDrawTheirBorderColor()
        {
            Show();
            hkLabel label = Find<hkLabel>();
            hkPanel panel = Find<hkPanel>();
            // Colours are compared through ToArgb because Color.Equals also compares whether a
            // colour is a named one, so Color.Red would not equal the same colour read back from a
            // bitmap.
            Assert.AreEqual(Color.Red.ToArgb(), Snap(label).GetPixel(0, label.Height / 2).ToArgb());
            Assert.AreEqual(Color.Blue.ToArgb(), Snap(panel).GetPixel(panel.Width / 2, panel.Height - 1).ToArgb());
        }

        [Test]
        public void GradientPanelFillsFromFirstToSecondColor()
        {
            Show();
            hkGradientPanel gradient = Find<hkGradientPanel>();
            Bitmap bmp = Snap(gradient);
            // The summed channel difference may be up to 20, which leaves room for the gradient's
            // rounding at its first and last rows.
            Assert.Less(Distance(bmp.GetPixel(5, 0), Color.White), 20);
            Assert.Less(Distance(bmp.GetPixel(5, gradient.Height - 1), Color.SteelBlue), 20);
            // A panel of height 0 is painted directly; the test passes as long as OnPaint throws
            // nothing.
            gradient.Height = 0;
            Call(gradient, "OnPaint", new PaintEventArgs(Graphics.FromImage(bmp), Rectangle.Empty));
        }

        [Test]
        public void EaseCurveFollowsEaseInAndEaseOut()
        {
            Show();
            hkEaseCurveControl ease = Find<hkEaseCurveControl>();
            // DarkNear searches a 5 by 5 square around the centre, so the curve does not have to
            // cross the exact centre pixel.
            Assert.IsTrue(DarkNear(Snap(ease), ease.Width / 2, ease.Height / 2));
            ease.EaseIn = 0.8f;
            ease.EaseOut = 0.9f;
            Assert.IsFalse(DarkNear(Snap(ease), ease.Width / 2, ease.Height / 2));
        }

        [Test]
        public void CollapsePanelButtonCollapsesAndExpands()
        {
            Show();
            hkCollapsePanel collapse = Find<hkCollapsePanel>();
            int pressed = 0;
            collapse.ButtonPressed += delegate { pressed++; };
            // PerformClick on the inner button raises ButtonPressed, which also runs the form's
            // handler that updates Status.
            collapse.ExpandCollapseButton.PerformClick();
            Assert.IsTrue(collapse.Collapsed);
            // When collapsed the panel is 25 high and the group box inside it is 20 high.
            Assert.AreEqual(25, collapse.Height);
            Assert.AreEqual(20, Find<GroupBox>().Height);
            // The button shows image 1 when collapsed and image 0 when expanded, out of the two in
            // its ImageList.
            Assert.AreEqual(1, collapse.ExpandCollapseButton.ImageIndex);
            Assert.AreEqual("collapsed: True", Form.Status.Text);
            collapse.ExpandCollapseButton.PerformClick();
            Assert.IsFalse(collapse.Collapsed);
            Assert.AreEqual(100, collapse.Height);
            Assert.AreEqual(0, collapse.ExpandCollapseButton.ImageIndex);
            // The counter shows that ButtonPressed is raised exactly once per click.
            Assert.AreEqual(2, pressed);
            Assert.AreEqual(2, collapse.ExpandCollapseButton.ImageList.Images.Count);
        }

        [Test]
        public void EllipsisButtonsReachTheCallerAndToolTipsClear()
        {
            Show();
            hkEllipsisTextBox ellipsis = Find<hkEllipsisTextBox>();
            // The read-only variant is built on hkDummyTextBox with ReadOnly set.
            Assert.IsInstanceOf<hkDummyTextBox>(ellipsis.ChildTextBox);
            Assert.IsTrue(ellipsis.ChildTextBox.ReadOnly);
            ellipsis.ChildButton.PerformClick();
            Assert.AreEqual("ellipsis of hkEllipsisTextBox", Form.Status.Text);
            // The filter on Text is needed because the grid hosts a second
            // hkEditableEllipsisTextBox, the one showing "cell text".
            Find<hkEditableEllipsisTextBox>(c => c.Text == "editable text").ChildButton.PerformClick();
            Assert.AreEqual("ellipsis of: editable text", Form.Status.Text);
            Find<hkEllipsisComboBox>().ChildButton.PerformClick();
            Assert.AreEqual("ellipsis of: One", Form.Status.Text);

            Assert.AreEqual("hkEllipsisTextBox", ellipsis.ToolTipText);
            // ClearNestedToolTips is given the form and is expected to reach the ellipsis control
            // placed on it.
            hkEllipsisControl.ClearNestedToolTips(Form);
            Assert.AreEqual("", ellipsis.ToolTipText);
        }

        [Test]
        public void EllipsisButtonSitsBesideTheChildAtItsHeight()
        {
            // The box is made fresh and never put on the form, so its layout comes only from
            // setting its size.
            hkEditableEllipsisTextBox box = new hkEditableEllipsisTextBox();
            box.Size = new Size(200, 40);
            int h = box.ChildTextBox.Height;
            // The text box takes its own height h, and the button fills an h by h square at the
            // right, inset by 1 on every side; with h = 20 the text box is (0, 0, 180, 20) and the
            // button is (181, 1, 18, 18).
            Assert.AreEqual(new Rectangle(0, 0, 200 - h, h), box.ChildTextBox.Bounds);
            Assert.AreEqual(new Rectangle(200 - h + 1, 1, h - 2, h - 2), box.ChildButton.Bounds);
        }

        [Test]
        public void DummyTextBoxUndoesTyping()
        {
            hkDummyTextBox dummy = Find<hkDummyTextBox>();
            TextBox editable = Find<hkEditableEllipsisTextBox>(c => c.Text == "editable text").ChildTextBox;
            // Keys are typed into the dummy box first and then into the editable box, with focus
            // moved between them.
            Drive(Form,
                delegate { dummy.Focus(); },
                Key("type xy"),
                delegate { editable.Focus(); },
                Key("type z"),
                delegate { });
            Assert.AreEqual("typing is undone", dummy.Text);
            // EndsWith holds whether focusing the box kept its old text or replaced it.
            StringAssert.EndsWith("z", editable.Text);
        }

        /// <summary>
        /// The bitmap is saved as BMP and turned into a base64 string, so two snapshots compare by
        /// their pixels; Bitmap.Equals only compares references.
        /// </summary>
        static string ImageBytes(Bitmap bmp)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// The sum of the per-channel differences, ignoring alpha, ranges from 0 to 765; for
        /// example White against SteelBlue (70, 130, 180) gives 185 + 125 + 75 = 385.
        /// </summary>
        static int Distance(Color a, Color b)
        {
            return Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B);
        }

        /// <summary>
        /// Brightness below 0.5 counts as dark; the point must lie at least 2 pixels inside the
        /// bitmap, or GetPixel throws ArgumentOutOfRangeException.
        /// </summary>
        static bool DarkNear(Bitmap bmp, int x, int y)
        {
            for (int dx = -2; dx <= 2; dx++)
            {
                for (int dy = -2; dy <= 2; dy++)
                {
                    if (bmp.GetPixel(x + dx, y + dy).GetBrightness() < 0.5f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
