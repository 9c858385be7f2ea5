/*
 * Uses a list view as a grid by laying arbitrary controls over its cells. AddControl records each
 * control with a column and row and makes it a child. On every WM_PAINT each cell's on-screen
 * rectangle is computed from the item bounds and the column widths, and the control is moved there
 * and shown, or hidden when the cell is off-screen or under the header. RemoveControl, GetControl
 * and the clear methods keep the records and the child collection in step, and SetupSampleGrid
 * fills the view with a four-column demonstration layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace CustomControls
{
    // We treat this as a grid by drawing items as columns.  Sadly we
    // only seem to be able to add tooltips via mouseovers for items.
    public class hkListView : ListView
    {
        public hkListView()
            : base()
        {
            InitializeComponent();
            // Mono scrolls only the inner window that paints the items, so its scroll bars
            // invalidate the view to lay out the controls again.
            foreach (string name in new string[] { "h_scroll", "v_scroll" })
            {
                FieldInfo field = typeof(ListView).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                ScrollBar bar = field == null ? null : field.GetValue(this) as ScrollBar;
                if (bar != null)
                {
                    bar.ValueChanged += delegate { Invalidate(); };
                }
            }
        }

        /// <summary>
        /// A struct, so the entries in m_controls are copies; moving a control to another cell
        /// means removing it and adding it again.
        /// </summary>
        private struct ControlInfo
        {
            public Control Ctl;
            public int Row;
            public int Col;
        }

        private const int WM_INITDIALOG = 0x0110;
        private const int WM_SHOWWINDOW = 24;
        /// <summary>
        /// The Win32 WM_PAINT message, the only message WndProc treats specially.
        /// </summary>
        private const int WM_PAINT = 15;

        /// <summary>
        /// Records in insertion order. Nothing stops two controls from sharing a cell; lookups by
        /// cell then find the one added first.
        /// </summary>
        private List<ControlInfo> m_controls = new List<ControlInfo>();

        public void AddControl(Control c, int col, int row)
        {
            // Negative positions throw, but positions beyond the current items or columns are
            // accepted; such controls are hidden on the next paint until the cell exists and is
            // visible.
            if (row < 0 || col < 0)
            {
                throw new Exception("Cell position out of range while adding control to hkListView.");
            }

            ControlInfo ci;
            ci.Ctl = c;
            ci.Row = row;
            ci.Col = col;
            m_controls.Add(ci);
            // The control becomes a child at its own bounds and is moved into its cell on the next
            // WM_PAINT.
            this.Controls.Add(c);
        }

        /// <summary>
        /// Removes the first record holding this control, detaches the control from the view and
        /// returns it, or returns null if it isn't recorded. The control is not disposed.
        /// </summary>
        public Control RemoveControl(Control c)
        {
            int count = m_controls.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_controls[i].Ctl == c)
                {
                    m_controls.RemoveAt(i);
                    this.Controls.Remove(c);
                    c.Parent = null;
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Same as the overload above, but finds the first record for the given cell.
        /// </summary>
        public Control RemoveControl(int col, int row)
        {
            int count = m_controls.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_controls[i].Row == row && m_controls[i].Col == col)
                {
                    Control ctl = m_controls[i].Ctl;
                    m_controls.RemoveAt(i);
                    this.Controls.Remove(ctl);
                    ctl.Parent = null;
                    return ctl;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the control itself when it is recorded, otherwise null, so callers test the
        /// result against null.
        /// </summary>
        public Control HasControl(Control c)
        {
            foreach (ControlInfo ci in m_controls)
            {
                if (ci.Ctl == c)
                {
                    return c;
                }
            }
            return null;
        }

        public Control GetControl(int col, int row)
        {
            foreach (ControlInfo ci in m_controls)
            {
                if (ci.Row == row && ci.Col == col)
                {
                    return ci.Ctl;
                }
            }
            return null;
        }

        /// <summary>
        /// Detaches each recorded control without disposing it, then empties the records and every
        /// child of the view, including children added by other means.
        /// </summary>
        public void ClearControls()
        {
            foreach (ControlInfo ci in m_controls)
            {
                ci.Ctl.Parent = null;
            }
            m_controls.Clear();
            this.Controls.Clear();
        }

        /// <summary>
        /// Also removes every item; columns are kept.
        /// </summary>
        public void ClearAll()
        {
            ClearControls();
            this.Items.Clear();
        }

        /// <summary>
        /// Returns an empty rectangle for a cell that doesn't exist, lies wholly outside the client
        /// area, or starts within one font height of the top while a header is shown; otherwise it
        /// returns the cell in client coordinates. The x offset is the item's left edge plus the
        /// widths of all earlier columns: with columns 60, 80 and 100 wide and an item starting at
        /// x 4, column 2 starts at 4 + 60 + 80 = 144 and is 100 wide.
        /// </summary>
        private Rectangle GetCellDisplayRectangle(int col, int row, bool dummy)
        {
            if (row < 0 || row >= this.Items.Count || col < 0 || col >= Columns.Count)
            {
                return new Rectangle(0, 0, 0, 0);
            }

            ListViewItem lvi = this.Items[row];
            Rectangle itemRect = lvi.GetBounds(ItemBoundsPortion.Entire);
            int x = itemRect.X;
            for (int i = 0; i < col; i++)
            {
                x += Columns[i].Width;
            }

            // This is the displayable rectangle for this cell.
            Rectangle rect = new Rectangle(x, itemRect.Y, Columns[col].Width, itemRect.Height);

            // A cell only partly visible at the right or bottom edge is still returned at full
            // size.
            if (rect.Left > ClientRectangle.Width ||
                rect.Top > ClientRectangle.Height ||
                rect.Right < ClientRectangle.Left ||
                rect.Bottom < ClientRectangle.Top)
            {
                rect = new Rectangle(0,0,0,0);
                return rect;
            }

            // The header's height is taken as one font height, so a row even partly under the
            // header is hidden completely rather than clipped.
            if (this.HeaderStyle != ColumnHeaderStyle.None)
            {
                if (rect.Top < ClientRectangle.Top + Font.Height)
                {
                    rect = new Rectangle(0,0,0,0);
                    return rect;
                }
            }
            return rect;
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
            // Layout runs before the base paints the list, so a row scrolled under the header
            // hides its controls, and scrolling it back shows them again at the new position.
            case WM_PAINT:
                // We want to display our controls as we go.  This is probably
                // a slow hack, but there's no event I can find that works to
                // resize/set the control's bounds property.  I know this can
                // be accomplished by other hooks, but the other hooks are also 
                // slow, and have more issues than polling.
                //
                foreach (ControlInfo ci in m_controls)
                {
                    Rectangle rect = GetCellDisplayRectangle(ci.Col, ci.Row, true);
                    if (rect.Width > 0 && rect.Height > 0)
                    {
                        // Each control is inset by one pixel on the left of its cell.
                        rect.X += 1;
                        rect.Width -= 1;
                        ci.Ctl.Bounds = rect;
                        if (!ci.Ctl.Visible)
                        {
                            ci.Ctl.Visible = true;
                        }
                        // Update makes the control paint now instead of waiting for its own queued
                        // paint.
                        ci.Ctl.Invalidate();
                        ci.Ctl.Update();
                    }
                    else if (ci.Ctl.Visible)
                    {
                        ci.Ctl.Visible = false;
                    }
                }
                base.WndProc(ref m);
                break;
            default:
                // Pass the message on to the default implementation.
                base.WndProc(ref m);
                break;
            }
        }

        // Under Mono the items are painted by an inner window, so the view itself gets WM_PAINT,
        // and its controls their places, only when it is invalidated.
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Invalidate();
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            Invalidate();
        }

        // To test out our grid
        //
        public void SetupSampleGrid()
        {
            ClearControls();
            // Clear removes items and columns, so the columns below start from an empty set.
            Clear();

            // We're ignoring the image list, all we want is the displayable row height.
            //
            ImageList il = new ImageList();
            il.ImageSize = new Size(5, 21);
            SmallImageList = il;

            GridLines = true;

            Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { 
                new ColumnHeader() { Text = "Node Name" }, 
                new ColumnHeader() { Text = "Type" }, 
                new ColumnHeader() { Text = "Weight Type" }, 
                new ColumnHeader() { Text = "Weight" } });

            Items.Add("item1");
            Items.Add("item2");
            Items.Add("item3");
            Items.Add("item4");
            Items.Add("item5");
            Items.Add("item6");
            Items.Add("item7");
            Items.Add("item8");
            Items.Add("item9");
            Items.Add("item10");
            Items.Add("item11");

            Font cellFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular, GraphicsUnit.Point, 0);
            Font comboFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular, GraphicsUnit.Point, 0);
            // Rows 0 to 3 get a text box in column 0, a numeric box in column 1, a button in
            // column 2 and a two-entry drop-down list in column 3; the other seven of the eleven
            // rows get none.
            for (int i = 0; i < 4; ++i)
            {
                AddControl(new Button(), 2, i);

                NumericUpDown num = new NumericUpDown();
                num.Font = cellFont;
                AddControl(num, 1, i);

                TextBox text = new TextBox();
                text.Font = cellFont;
                AddControl(text, 0, i);

                ComboBox cb = new ComboBox();
                cb.DropDownStyle = ComboBoxStyle.DropDownList;
                cb.Font = comboFont;
                cb.ItemHeight = 15;
                cb.Items.Add("One");
                cb.Items.Add("Two");
                cb.SelectedItem = "One";
                AddControl(cb, 3, i);
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion


        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
