/*
 * hkMultiSelectTreeView clicked and typed at as a user would, and hkYesNoAllForm opened from the
 * example's button and answered with real keys and clicks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;

namespace CustomControls.Tests
{
    /// <summary>
    /// Every test runs its clicks and keys through Drive while the form's message loop is running,
    /// and records what it sees into a seen array. The asserts run only after Drive returns and the
    /// form has closed.
    /// </summary>
    [TestFixture]
    public class hkTreeAndDialogTests : hkTestBase
    {
        hkMultiSelectTreeView m_tree;

        [SetUp]
        public void FindTree()
        {
            // This runs after the base class's SetUp, so it finds the first hkMultiSelectTreeView
            // on the form created for this test.
            m_tree = Find<hkMultiSelectTreeView>();
        }

        /// <summary>
        /// Clicks the middle of a control, or of a tree node's text, holding the given modifiers.
        /// </summary>
        static Action Click(Func<Control> control, Func<Rectangle> bounds = null, string modifiers = "")
        {
            // The screen point is worked out when the step runs rather than when it is built. Only
            // then is the form on screen, and control() can return a dialog that an earlier step
            // opened.
            return delegate
            {
                Control c = control();
                Rectangle r = bounds == null ? c.ClientRectangle : bounds();
                // The point is the centre of the rectangle in client coordinates. For example,
                // bounds (10,20,40,16) give (30,28), which PointToScreen then converts for
                // xdotool.
                Point p = c.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
                // The modifier is held with keydown before the click and released with keyup after
                // it. An empty string gives a plain click.
                string down = modifiers == "" ? "" : " keydown " + modifiers;
                string up = modifiers == "" ? "" : " keyup " + modifiers;
                Process.Start("xdotool", "mousemove " + p.X + " " + p.Y + down + " click 1" + up);
            };
        }

        Action ClickNode(int index, string modifiers = "")
        {
            // Node bounds are also read late, after the tree has been laid out on screen.
            return Click(() => m_tree, () => m_tree.Nodes[index].Bounds, modifiers);
        }

        string Selected()
        {
            // SelectedNodes is joined in its own order, such as "Apple,Avocado".
            return string.Join(",", m_tree.SelectedNodes.Select(n => n.Text));
        }

        bool Lit(int index)
        {
            // Highlighting is checked apart from SelectedNodes, through the node's background
            // colour.
            return m_tree.Nodes[index].BackColor == SystemColors.Highlight;
        }

        [Test]
        public void TreeCtrlClickSelectsSeveralAndGreyedNodesStayOut()
        {
            string[] seen = new string[3];
            Drive(Form,
                ClickNode(0),
                ClickNode(3, "ctrl"),
                ClickNode(2, "ctrl"),
                delegate { seen[0] = Selected() + (Lit(0) && Lit(2) && !Lit(1) ? " lit, " : ", ") + Form.Status.Text; },
                ClickNode(0, "ctrl"),
                delegate { seen[1] = Selected() + (Lit(0) ? " lit" : ""); },
                ClickNode(1),
                delegate { seen[2] = Selected() + (Lit(2) ? " lit" : ""); });
            // A Ctrl-click on the greyed node 3 adds nothing, and a second Ctrl-click on Apple
            // removes it. A plain click on Bob replaces the selection and clears Avocado's
            // highlight.
            Assert.AreEqual(new[] { "Apple,Avocado lit, tree: 2 selected", "Avocado", "Bob" }, seen);
            Assert.AreEqual(Color.Gray, m_tree.Nodes[3].ForeColor);
            Assert.AreEqual("tree: 1 selected", Form.Status.Text);
            List<TreeNode> nodes = m_tree.SelectedNodes;
            nodes.Add(m_tree.Nodes[0]);
            // Setting the list back appends Apple after Bob and lights it.
            m_tree.SelectedNodes = nodes;
            Assert.AreEqual("Bob,Apple lit", Selected() + (Lit(0) ? " lit" : ""));
        }

        [Test]
        public void TypedLetterJumpsToTheNextMatchingRootAndWraps()
        {
            string[] seen = new string[4];
            Drive(Form,
                ClickNode(0),
                ClickNode(2, "ctrl"),
                ClickNode(1, "ctrl"),
                Key("type a"),
                delegate { seen[0] = Selected() + ", " + Form.Status.Text; },
                Key("type a"),
                delegate { seen[1] = Selected() + (Lit(0) && !Lit(2) ? " lit" : ""); },
                Key("type b"),
                delegate { seen[2] = Selected(); m_tree.HiliteNodes(false); seen[3] = Selected() + (Lit(1) ? " lit" : ""); });
            // With three nodes selected, the first 'a' leaves only Avocado and the second wraps
            // round to Apple. HiliteNodes(false) keeps Bob selected but unlit.
            Assert.AreEqual(new[] { "Avocado, tree: 1 selected", "Apple lit", "Bob", "Bob" }, seen);
        }

        [Test]
        public void SingleSelectDefersToTheNativeSelection()
        {
            // This is set before Drive shows the form.
            m_tree.EnableMultiSelect = false;
            string[] seen = new string[2];
            Drive(Form,
                ClickNode(0),
                ClickNode(2, "ctrl"),
                delegate { seen[0] = Selected() + (Lit(0) ? " apple lit" : ""); },
                ClickNode(3),
                delegate { seen[1] = Selected(); });
            // Ctrl does not add Avocado to Apple, and clicking the greyed node 3 leaves Avocado
            // selected.
            Assert.AreEqual(new[] { "Avocado", "Avocado" }, seen);
        }

        [Test]
        public void YesNoAllAnswersEscapeReturnAndEachButton()
        {
            Func<Control> yesNo = () => Find<Button>(b => b.Text == "Yes/No/All...");
            // The dialog only exists after the Yes/No/All button is clicked, so it is looked up
            // when the step runs.
            Func<Form> dialog = () => Application.OpenForms.OfType<hkYesNoAllForm>().FirstOrDefault();
            string[] seen = new string[4];
            Drive(Form,
                Click(yesNo),
                Key("key Escape"),
                delegate { seen[0] = Form.Status.Text; },
                Click(yesNo),
                Key("key Return"),
                delegate { seen[1] = Form.Status.Text; },
                Click(yesNo),
                Key("key Tab key space"),
                delegate { seen[2] = Form.Status.Text; },
                Click(yesNo),
                Click(() => dialog().Controls["noToAllButton"]),
                delegate { seen[3] = Form.Status.Text; });
            // Escape gives Cancel, Return gives Yes, and Tab then space gives YesToAll.
            Assert.AreEqual(new[] { "answer: Cancel", "answer: Yes", "answer: YesToAll", "answer: NoToAll" }, seen);
        }
    }
}
