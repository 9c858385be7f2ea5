/*
 * hkDataGridView and hkListView: the controls they host over their cells, the keys that move
 * through those cells, and the bookkeeping of the hosted controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NUnit.Framework;

namespace CustomControls.Tests
{
    /// <summary>
    /// The grid the tests find holds the rows 0 Walk, 1 Run, 2 Skip and 3 Hop, with hosted controls
    /// in column 1 of rows 1 to 3.
    /// </summary>
    [TestFixture]
    public class hkGridTests : hkTestBase
    {
        hkDataGridView m_grid;

        [SetUp]
        public void FindGrid()
        {
            // The grid is looked up again before every test.
            m_grid = Find<hkDataGridView>();
        }

        string Cell()
        {
            int row, col;
            bool child;
            // The result is column, then row, for example "1,2 control" when the child flag is
            // set, and "none" when there is no current cell.
            return m_grid.GetCurrentCell(out row, out col, out child) ? col + "," + row + (child ? " control" : "") : "none";
        }

        /// <summary>
        /// The cell's rectangle on the grid's parent, as the hosted control covers it.
        /// </summary>
        Rectangle CellOnForm(int col, int row)
        {
            // The cell rectangle comes in the grid's coordinates and is moved by the grid's Left
            // and Top into the parent's, then 1 pixel narrower and lower; a cell at (100, 22, 180,
            // 22) in a grid at (540, 230) gives (640, 252, 179, 21).
            Rectangle r = m_grid.GetCellDisplayRectangle(col, row, true);
            return new Rectangle(r.X + m_grid.Left, r.Y + m_grid.Top, r.Width - 1, r.Height - 1);
        }

        /// <summary>
        /// Counts the messages the application's filter hands the grid.
        /// </summary>
        class CountingGrid : hkDataGridView, IMessageFilter
        {
            public int Seen;

            /// <summary>
            /// Because CountingGrid lists IMessageFilter again, the application's filter calls this
            /// explicit implementation, which counts the message and hands it on to the grid's own
            /// PreFilterMessage.
            /// </summary>
            bool IMessageFilter.PreFilterMessage(ref Message m)
            {
                Seen++;
                return PreFilterMessage(ref m);
            }
        }

        [Test]
        public void GridHostsControlsAndKeysMoveThroughThem()
        {
            Control box = m_grid.GetControl(1, 1);
            CheckBox check = (CheckBox)m_grid.GetControl(1, 2);
            string[] seen = new string[5];
            CountingGrid closed = new CountingGrid();
            // The grid is disposed before any key is sent, and the test expects it to see none of
            // them.
            closed.Dispose();
            // Starting on Run's box, two Tabs are expected to land on Skip's check box, Return to
            // check it, Next to reach Hop, and Prior followed by shift+Tab to end back on Run's
            // box placed over its cell.
            Drive(Form,
                delegate { m_grid.MoveToCell(1, 1, true); },
                Key("key Tab"),
                Key("key Tab"),
                delegate { seen[0] = Cell(); },
                Key("key Return"),
                Key("key Next"),
                delegate { seen[1] = Cell(); },
                Key("key Prior"),
                Key("key shift+Tab"),
                delegate { seen[2] = Cell(); seen[3] = box.Bounds == CellOnForm(1, 1) ? "placed" : box.Bounds.ToString(); });
            Assert.AreEqual(new[] { "1,2 control", "1,3 control", "1,1 control", "placed", null }, seen);
            Assert.IsTrue(check.Checked);
            // The hosted box on the current cell is expected to take the highlight colour.
            Assert.AreEqual(Color.FromArgb(210, 230, 255), box.BackColor);
            Assert.AreEqual(0, closed.Seen);
        }

        bool Press(int key)
        {
            // 0x100 is WM_KEYDOWN with the virtual key code as wParam; the call returns true when
            // the grid handled the key.
            Message m = Message.Create(m_grid.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
            return m_grid.PreFilterMessage(ref m);
        }

        [Test]
        public void TabWrapsAndPageKeysStopAtTheEdgesSkippingHiddenControls()
        {
            Show();
            // Skip's check box is hidden, so every move below has to step over row 2.
            m_grid.HideControl(m_grid.GetControl(1, 2), true);
            m_grid.MoveToCell(1, 3, true);
            // Tab (9) from Hop, the last hosted control, wraps to Run.
            Assert.IsTrue(Press(9));
            Assert.AreEqual("1,1 control", Cell());
            // Page Up (33) on the first control stays there but still counts as handled.
            Assert.IsTrue(Press(33));
            Assert.AreEqual("1,1 control", Cell());
            // Page Down (34) jumps from Run straight to Hop, and a second press stays on Hop.
            Assert.IsTrue(Press(34));
            Assert.AreEqual("1,3 control", Cell());
            Assert.IsTrue(Press(34));
            Assert.AreEqual("1,3 control", Cell());
        }

        [Test]
        public void PaintPlacesDockedAndHiddenControlsAndTheDummyScrollBar()
        {
            Show();
            Control check = m_grid.GetControl(1, 2), number = m_grid.GetControl(1, 3);
            m_grid.HideControl(1, 2, true);
            number.Width = 30;
            // Docked right, the 30 wide number box keeps its width and aligns with the cell's
            // right edge instead of filling the cell.
            m_grid.EnableDock(number, DockStyle.Right);
            m_grid.Refresh();
            Pump();
            Assert.IsFalse(check.Visible);
            // CellOnForm's Right is already 1 in from the edge, so Right - 29 with width 30 ends
            // exactly at the cell's edge; with Right at 799 the box spans 770 to 799.
            Assert.AreEqual(new Point(CellOnForm(1, 3).Right - 29, CellOnForm(1, 3).Y), number.Location);
            Assert.AreEqual(30, number.Width);
            ScrollBar dummy = null;
            foreach (Control c in m_grid.Controls)
            {
                // The disabled, visible VScrollBar is the dummy scroll bar; if more than one
                // matches, the last one is kept.
                dummy = (c is VScrollBar && !c.Enabled && c.Visible) ? (ScrollBar)c : dummy;
            }
            // The dummy sits flush against the right side, 1 pixel in from the grid's edge.
            Assert.AreEqual(m_grid.Width - 1 - dummy.Width, dummy.Left);
            Assert.AreEqual(dummy.Width, m_grid.DummyScrollBarWidth);
        }

        [Test]
        public void LastColumnIsFittedOnFirstShow()
        {
            hkDataGridView narrow = new hkDataGridView();
            narrow.SetBounds(0, 0, 150, 100);
            Form.Controls.Add(narrow);
            narrow.Init("A", "B");
            Show();
            // The last column is stretched to the space that is left: with a dummy width of 17 and
            // column B starting at 100, its width is 150 - 17 - 100 - 1 = 32.
            Assert.AreEqual(150 - narrow.DummyScrollBarWidth - narrow.GetColumnDisplayRectangle(1, false).X - 1, narrow.Columns[1].Width);
        }

        [Test]
        public void HiliteSelectPropertyAndMoveToCellRules()
        {
            Show();
            DataGridViewCell walk = m_grid.Rows[0].Cells[1];
            Color box = m_grid.GetControl(1, 1).BackColor;
            m_grid.HiliteCell(1, 0);
            // HiliteCell colours the cell's style, not a hosted control.
            Assert.AreEqual(Color.FromArgb(210, 230, 255), walk.Style.BackColor);
            Assert.IsTrue(m_grid.SelectProperty("Run"));
            // SelectProperty finds the row by its name, clears the earlier highlight and makes the
            // Value cell of that row current, Point(1, 1).
            Assert.AreEqual(Color.Empty, walk.Style.BackColor);
            Assert.AreEqual(new Point(1, 1), m_grid.CurrentCellAddress);
            Assert.IsFalse(m_grid.SelectProperty(""));
            Assert.IsFalse(m_grid.SelectProperty("Fly"));
            // Column 2 does not exist in a two-column grid, so the move is refused.
            Assert.IsFalse(m_grid.MoveToCell(2, 0, true));
            // After these calls Run's hosted box still has the back colour it had at the start.
            Assert.AreEqual(box, m_grid.GetControl(1, 1).BackColor);
        }

        [Test]
        public void GridKeepsItsHostedControlsInStep()
        {
            // Row 4 lies past the last row; Assert.Throws<Exception> passes only for exactly
            // System.Exception, not a subclass of it.
            Assert.Throws<Exception>(() => m_grid.AddControl(new Button(), 0, 4));
            Control check = m_grid.GetControl(1, 2);
            // RemoveControl hands back the removed control and detaches it; removing the same cell
            // again gives null.
            Assert.AreSame(check, m_grid.RemoveControl(check));
            Assert.IsNull(check.Parent);
            Assert.IsFalse(m_grid.HasControl(check));
            Assert.IsNull(m_grid.RemoveControl(1, 2));
            Control number = m_grid.GetControl(1, 3);
            // ClearAll drops every row and detaches the hosted controls, so nothing is left at (1,
            // 1).
            m_grid.ClearAll();
            Assert.AreEqual(0, m_grid.Rows.Count);
            Assert.IsNull(number.Parent);
            Assert.IsNull(m_grid.GetControl(1, 1));
        }

        [Test]
        public void ListViewKeepsControlsOverItsCellsAsColumnsResizeAndItScrolls()
        {
            Show();
            hkListView list = Find<hkListView>();
            Control number = list.GetControl(1, 2);
            Rectangle item = list.Items[2].GetBounds(ItemBoundsPortion.Entire);
            Assert.AreEqual(16, list.Controls.Count);
            // The control starts 1 pixel right of column 0's end and is 1 narrower than column 1;
            // with the item at X 0 and columns 100 and 80 wide it is (101, Y, 79, height).
            Assert.AreEqual(new Rectangle(item.X + list.Columns[0].Width + 1, item.Y, list.Columns[1].Width - 1, item.Height), number.Bounds);
            // Widening column 0 by 40 must move the control right by the same amount once pending
            // messages are handled.
            list.Columns[0].Width += 40;
            Pump();
            Assert.AreEqual(item.X + list.Columns[0].Width + 1, number.Left);

            // Scrolling item 10 into view pushes row 2 out of sight, so its control is hidden, and
            // scrolling back shows it again.
            list.Height = 100;
            list.EnsureVisible(10);
            Pump();
            Assert.IsFalse(number.Visible);
            list.EnsureVisible(0);
            Pump();
            Assert.IsTrue(number.Visible);
        }

        [Test]
        public void ListViewKeepsItsHostedControlsInStep()
        {
            hkListView list = Find<hkListView>();
            Assert.Throws<Exception>(() => list.AddControl(new Button(), -1, 0));
            Control text = list.GetControl(0, 0);
            // Unlike the grid's HasControl, the list's version returns the control itself or null.
            Assert.AreSame(text, list.HasControl(text));
            Assert.AreSame(text, list.RemoveControl(text));
            Assert.IsNull(list.HasControl(text));
            Assert.IsNull(list.RemoveControl(0, 0));
            // Removal by cell takes the column first, and the cell at column 3, row 1 holds a
            // ComboBox.
            Assert.IsInstanceOf<ComboBox>(list.RemoveControl(3, 1));
            list.ClearAll();
            Assert.AreEqual(0, list.Controls.Count);
            Assert.AreEqual(0, list.Items.Count);
            // ClearAll empties items and hosted controls but keeps the four columns.
            Assert.AreEqual(4, list.Columns.Count);
        }
    }
}
