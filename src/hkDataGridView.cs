/*
 * Lets arbitrary controls sit over individual cells of a DataGridView. AddControl records each
 * control with its column and row in m_controls and parents it to the grid's parent. Every
 * WM_PAINT pass moves each recorded control onto its cell's display rectangle, showing it or
 * hiding it as the cell scrolls in or out of view. The constructor registers PreFilterMessage with
 * the application, so Tab, Page Up/Down, Enter and arrow keydowns are seen before the focused
 * child gets them; they are routed to cell or row navigation, a checkbox toggle, or the child's
 * inner text box. Navigation ends in MoveToCell, which moves the highlight through HiliteCell,
 * sets the grid's current cell and pushes focus into the cell's control, while m_ignoreChildFocus
 * keeps ChildGotFocus from re-entering that path. The grid must have a parent before controls are
 * added or removed, because both use this.Parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CustomControls
{
    //
    // A custom DataGridView that supports editing of individual cells using arbitrary custom controls.
    //
    public class hkDataGridView : DataGridView, IMessageFilter
    {
        /// <summary>
        /// Row and column resizing is turned off, so cell rectangles change only through code and
        /// the WM_PAINT placement of cell controls stays in step with them.
        /// </summary>
        public hkDataGridView()
        {
            this.InitializeComponent();
            this.AllowUserToResizeRows = false;
            this.AllowUserToResizeColumns = false;
            this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.MultiSelect = false;
            this.BackgroundColor = Color.FromArgb(0x9B, 0x9B, 0x9B);
            this.EnableHeadersVisualStyles = false;
            this.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(0xf5, 0xf5, 0xf5);
            RowHeadersVisible = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeColumns = false;
            AllowUserToResizeRows = false;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            // From here on until Dispose, every message the application's message loop dispatches,
            // on any form, passes through PreFilterMessage first.
            Application.AddMessageFilter(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            Application.RemoveMessageFilter(this);
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Disabled vertical scrollbar that WM_PAINT shows in the real scrollbar's strip whenever
        /// the real one is hidden; it is created once and added to the grid lazily on the first
        /// paint.
        /// </summary>
        VScrollBar     m_dummyScrollBar      = new VScrollBar();

        protected bool m_useDummyScrollbar     = true;
        /// <summary>
        /// Returns 0 when the dummy bar is turned off, so callers can subtract it from the
        /// available width without checking the flag.
        /// </summary>
        public int     DummyScrollBarWidth     { get { return (!m_useDummyScrollbar) ? 0 : m_dummyScrollBar.Width; } }
        public bool    UseDummyScrollbar       { set { m_useDummyScrollbar = value; } get { return m_useDummyScrollbar; } }

        /// <summary>
        /// Read by DoFixLastColumn, which runs on every WM_SHOWWINDOW, not only the first one.
        /// </summary>
        protected bool m_fixLastColumnOnFirstShow = true;
        public bool    FixLastColumnOnFirstShow{ set { m_fixLastColumnOnFirstShow = value; } get { return m_fixLastColumnOnFirstShow; } }

        protected bool m_columnFixed           = false;

        /// <summary>
        /// Used by PreFilterMessage to forward an arrow-key WM_KEYDOWN synchronously to a cell
        /// control's window handle.
        /// </summary>
        [DllImport("User32.dll")]
        static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Shrinks the last column so its right edge stops one pixel short of the grid width minus
        /// the dummy bar; a column already inside that limit keeps its width. Example: Width 300,
        /// dummy bar 17 wide, last column displayed at X 200 with width 120: 320 &gt; 283, so the
        /// width becomes 283 - 200 - 1 = 82. cutOverflow false gives the column's full extent
        /// rather than just its visible part.
        /// </summary>
        protected void DoFixLastColumn()
        {
            if (m_fixLastColumnOnFirstShow && this.Columns.Count > 0)
            {
                int maxWidth     = Width - DummyScrollBarWidth;
                int cidx         = Columns.Count - 1;
                Rectangle rect   = this.GetColumnDisplayRectangle(cidx, false);
                if (rect.X + rect.Width > maxWidth)
                {
                    this.Columns[cidx].Width = maxWidth - rect.X - 1;
                }
                m_columnFixed = true;
            }
        }

        /// <summary>
        /// Index lookups do a linear scan of m_controls and return the first match, or -1 when
        /// nothing matches.
        /// </summary>
        int findControlInfoIdx(Control c)
        {
            for (int i = 0; i < m_controls.Count; i++)
            {
                if (m_controls[i].Ctl == c)
                {
                    return i;
                }
            }
            return -1;
        }

        int findControlInfoIdx(int col, int row)
        {
            for (int i = 0; i < m_controls.Count; i++)
            {
                if (m_controls[i].Col == col && m_controls[i].Row == row)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Return the first matching entry, or null. Nothing prevents adding the same control or
        /// cell twice, and in that case the later entries are never found by these lookups.
        /// </summary>
        ControlInfo findControlInfo(Control c)
        {
            foreach (ControlInfo ci in m_controls)
            {
                if (ci.Ctl == c)
                {
                    return ci;
                }
            }
            return null;
        }

        ControlInfo findControlInfo(int col, int row)
        {
            foreach (ControlInfo ci in m_controls)
            {
                if (ci.Col == col && ci.Row == row)
                {
                    return ci;
                }
            }
            return null;
        }

        //
        // Hide the given control
        // and when drawing don't draw it
        //
        public void HideControl(Control c, bool hide)
        {
            // An unknown control or empty cell is ignored silently. The flag takes effect on the
            // next WM_PAINT, which hides a flagged control instead of placing it over its cell.
            ControlInfo ci = findControlInfo(c);
            if (ci != null)
            {
                ci.Hide = hide;
            }
        }

        //
        // Hide the control at the given x,y cell coords
        // and when drawing don't draw it
        //
        public void HideControl(int col, int row, bool hide)
        {
            ControlInfo ci = findControlInfo(col, row);
            if (ci != null)
            {
                ci.Hide = hide;
            }
        }

        //
        // Enable/Disable docking to the given part of the cell
        //
        public void EnableDock(Control c, DockStyle dock)
        {
            // In WM_PAINT, Left keeps the cell's left edge and uses the control's own width, and
            // Right aligns the control with the cell's right edge. Any other style behaves like
            // None and fills the cell.
            ControlInfo ci = findControlInfo(c);
            if (ci != null)
            {
                ci.Dock =dock;
            }
        }
        //
        // Enable/Disable docking to the given part of the cell
        //
        public void EnableDock(int col, int row, DockStyle dock)
        {
            ControlInfo ci = findControlInfo(col, row);
            if (ci != null)
            {
                ci.Dock = dock;
            }
        }

        //
        // Add a control to a particular cell location. This is needed for custom cells like
        // checkbox, color blocks and text edit boxes with ellipses that open a dialog to edit
        // complex text that contain '\n's.
        //
        public void AddControl(Control c, int col, int row)
        {
            // Checked against the rows and columns that exist now, so rows must be added before
            // their controls.
            if (row < 0 || row >= this.Rows.Count || col < 0 || col >= this.Columns.Count)
            {
                throw new Exception("Cell position out of range while adding control to hkDataGridView.");
            }

            // Occupied cells are not checked. A second control for the same cell is appended, and
            // the cell lookups keep returning the first one.
            ControlInfo ci = new ControlInfo();
            ci.Ctl  = c;
            ci.Row  = row;
            ci.Col  = col;
            ci.Hide = false;
            ci.Dock = DockStyle.None;
            m_controls.Add(ci);

            // Add the control to the parent of the grid so that all the disparate children don't
            // have to 'thunk' into the grid parent coords every time they shift. Since our custom
            // controls are all assumed not to stray outside of their bounds, this is legit.
            c.Visible = false;
            // Visible is held false through the re-parenting and z-order change. The control first
            // appears when a WM_PAINT pass gives it its cell's bounds.
            this.Parent.Controls.Add(c);
            c.Visible = false;
            c.Parent = this.Parent;
            c.Visible = false;
            c.BringToFront();
            c.Visible = false;

            // ChildGotFocus moves the grid's current cell to this control's cell when the control
            // gains focus. TabStop is false so the form's tab order skips it and Tab movement is
            // left to PreFilterMessage.
            c.Enter     += new System.EventHandler(this.ChildGotFocus);
            c.TabStop    = false;

            // A control added to the highlighted cell takes over as the colour to restore. During
            // a checkbox toggle, the re-added checkbox still carries the highlight colour, so
            // m_color keeps the colour saved earlier.
            if (m_row == row && m_col == col && !m_togglingCheckbox)
            {
                m_color      = c.BackColor;
            }
        }

        //
        // Remove a control from the our controls collection, return it as a child of some other parent
        //
        public Control RemoveControl(Control c)
        {
            // Only the first matching entry is removed. The control is detached from the grid's
            // parent and returned, or null is returned when it is not registered.
            int cnt = m_controls.Count;
            for (int i = 0; i < cnt; i++)
            {
                if (m_controls[i].Ctl == c)
                {
                    m_controls.RemoveAt(i);
                    this.Parent.Controls.Remove(c);
                    c.Parent = null;
                    // A new delegate for the same method and target compares equal, so this
                    // unhooks the handler added in AddControl.
                    c.Enter -= new System.EventHandler(this.ChildGotFocus);
                    return c;
                }
            }
            return null;
        }

        //
        // Remove a control from the our controls collection, return it as a child of some other parent
        //
        public Control RemoveControl(int col, int row)
        {
            int cnt = m_controls.Count;
            for (int i = 0; i < cnt; i++)
            {
                if (m_controls[i].Row == row && m_controls[i].Col == col)
                {
                    Control ctl = m_controls[i].Ctl;
                    m_controls.RemoveAt(i);
                    this.Parent.Controls.Remove(ctl);
                    ctl.Parent = null;
                    ctl.Enter -= new System.EventHandler(this.ChildGotFocus);
                    return ctl;
                }
            }
            return null;
        }

        //
        // Is this guy one of our cell controls?
        //
        public bool HasControl(Control c)
        {
            foreach (ControlInfo ci in m_controls)
            {
                if (ci.Ctl == c)
                {
                    return true;
                }
            }
            return false;
        }

        //
        // Find a cell control based on its col and row position
        //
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

        //
        // Get rid of all the cell controls
        //
        public void ClearControls()
        {
            hkEllipsisControl.ClearNestedToolTips(this);
            foreach (ControlInfo ci in m_controls)
            {
                // Each control is removed from whatever parent it currently has, not necessarily
                // this.Parent, before the list is emptied.
                ci.Ctl.Parent.Controls.Remove(ci.Ctl);
                ci.Ctl.Parent    = null;
                ci.Ctl.Enter    -= new System.EventHandler(this.ChildGotFocus);
            }
            m_controls.Clear();
        }

        public void ClearAll()
        {
            // Clearing the highlight first restores the old cell's colour while its row and
            // control still exist. After Rows.Clear the stored position would be out of range and
            // could no longer be restored.
            HiliteCell(-1, -1);
            ClearControls();
            Rows.Clear();
        }

        /// <summary>
        /// Placing controls on WM_PAINT makes them follow scrolling, resizing and row changes
        /// without handling each of those events. base.WndProc still runs for every message after
        /// the switch.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            Rectangle rect;
            const int WM_INITDIALOG = 0x0110;
            const int WM_SHOWWINDOW = 0x0018;
            const int WM_PAINT      = 0x00F;

            switch (m.Msg)
            {
            // Sent when the window is shown or hidden, so the last-column fit can run many times.
            case WM_SHOWWINDOW:
                DoFixLastColumn();
                break;
            case WM_PAINT:
                foreach (ControlInfo ci in m_controls)
                {
                    // With cutOverflow true the rectangle is clipped to the visible area. A cell
                    // scrolled fully out of view yields zero width or height, which sends its
                    // control to the hide branch below.
                    rect = GetCellDisplayRectangle(ci.Col, ci.Row, true);
                    if (rect.Width > 0 && rect.Height > 0 && !ci.Hide)
                    {
                        // Clip the rect to the cell bounds 'cause sometime Win7 allows cell rect to
                        // go off to the rside of the dgv.
                        if (rect.Width != this.Columns[ci.Col].Width)
                        {
                            if (rect.X < 0)                                { rect.X = 0; }
                            if (rect.Width > this.Columns[ci.Col].Width)   { rect.Width  = this.Columns[ci.Col].Width; }
                        }
                        if (Rows[ci.Row].Height != rect.Height)
                        {
                            if (rect.Y < 0)                                { rect.Y = 0; }
                            if (rect.Height > Rows[ci.Row].Height)         { rect.Height = Rows[ci.Row].Height; }
                        }

                        rect.Width--; rect.Height--;    // this makes nicer borders sometimes

                        // Add in the datagridview's coords to those we got from the dgv
                        rect.Offset(Location.X, Location.Y);  // that would be in its own coord space (ie 0,0 upper-left)

                        // If its got a docking style...
                        if (ci.Dock != DockStyle.None)
                        {
                            if (ci.Dock == DockStyle.Left)
                            {
                                rect.Width = ci.Ctl.Width;
                            }
                            else if (ci.Dock == DockStyle.Right)
                            {
                                int w = ci.Ctl.Width;
                                // Example: after the decrement the cell rect has X 100 and Width
                                // 79 (Right 179), and the control is 20 wide. X becomes 179 - 20 +
                                // 1 = 160, so the control ends at 180, the cell's edge before the
                                // one-pixel trim.
                                rect.X = rect.Right - w + 1;
                                rect.Width = ci.Ctl.Width;
                            }
                        }

                        // Invalidate followed by Update repaints the control immediately rather
                        // than waiting for its next queued paint.
                        ci.Ctl.Bounds = rect;
                        if (!ci.Ctl.Visible)
                        {
                            ci.Ctl.Visible = true;
                        }
                        ci.Ctl.Invalidate();
                        ci.Ctl.Update();
                    }
                    else if (ci.Ctl.Visible)
                    {
                        // Reached for controls flagged Hide or whose cell is out of view.
                        ci.Ctl.Visible = false;
                    }
                }

                if (!m_useDummyScrollbar)
                {
                    if (m_dummyScrollBar.Visible)
                    {
                        m_dummyScrollBar.Visible = false;
                    }
                }
                else
                {
                    // Unlike the cell controls, the dummy bar is a child of the grid itself. It is
                    // disabled so it takes no input.
                    if (m_dummyScrollBar.Parent == null)
                    {
                        m_dummyScrollBar.Enabled = false;
                        this.Controls.Add(m_dummyScrollBar);
                        m_dummyScrollBar.Visible = false;
                    }

                    // Only one bar shows at a time: when the real vertical scrollbar appears, the
                    // dummy one is hidden.
                    if (VerticalScrollBar.Visible && m_dummyScrollBar.Visible)
                    {
                        m_dummyScrollBar.Visible = false;
                    }

                    if (!VerticalScrollBar.Visible && !m_dummyScrollBar.Visible)
                    {
                        // Placed one pixel inside the grid's right, top and bottom borders, and
                        // shortened by the horizontal scrollbar when that bar shows. Example: grid
                        // 300x200, bar 17 wide, horizontal bar 17 high and visible: Left 282, Top
                        // 1, Height 181.
                        m_dummyScrollBar.Left    = Width  -1 - m_dummyScrollBar.Width;
                        m_dummyScrollBar.Top     = 1;
                        m_dummyScrollBar.Height  = Height - 2
                                                   - ((HorizontalScrollBar.Visible)
                                                      ? HorizontalScrollBar.Height
                                                      : 0);
                        m_dummyScrollBar.Visible = true;
                    }

                    if (m_dummyScrollBar.Visible)
                    {
                        // Recomputed on every paint so the bar follows grid resizes and the
                        // horizontal scrollbar coming and going. Each property is written only
                        // when it differs.
                        int newLeft   = Width - 1 - m_dummyScrollBar.Width;
                        int newTop    = 1;
                        int newHeight = Height - 2 - ((HorizontalScrollBar.Visible) ? HorizontalScrollBar.Height : 0);
                        if (m_dummyScrollBar.Left != newLeft)     { m_dummyScrollBar.Left   = newLeft;   }
                        if (m_dummyScrollBar.Top  != newTop)      { m_dummyScrollBar.Top    = newTop;    }
                        if (m_dummyScrollBar.Height != newHeight) { m_dummyScrollBar.Height = newHeight; }
                        m_dummyScrollBar.BringToFront();
                        m_dummyScrollBar.Update();
                    }
                }
                break;
            case WM_INITDIALOG:
                break;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Cell last highlighted by HiliteCell, -1 when none. m_color is that cell's colour from
        /// before the highlight, kept so it can be put back.
        /// </summary>
        protected int m_row = -1;
        protected int m_col = -1;
        protected Color m_color = Color.FromArgb(255, 255, 255);

        public void Init(params string[] parms)
        {
            // Registered controls are cleared but rows are not, which is why SetupSampleGrid
            // clears rows before calling this.
            ClearControls();
            this.ColumnHeadersDefaultCellStyle.BackColor = Color.Navy;
            this.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            this.ColumnHeadersDefaultCellStyle.Font = new Font(this.Font, FontStyle.Bold);

            // Adds or removes columns to make one per name. Names and display order are then
            // assigned by index, in argument order.
            this.ColumnCount = parms.Length;
            this.Name = "hkDataGridView";
            this.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            this.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Single;
            this.GridColor = Color.Black;
            this.RowHeadersVisible = false;
            this.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.MultiSelect = false;
            this.Dock = DockStyle.None;
            
            for (int i = 0; i < parms.Length; i++)
            {
                this.Columns[i].Name         = parms[i];
                this.Columns[i].DisplayIndex = i;
            }
        }

        public void AddRow(params object[] parms)
        {
            // Every non-string argument, including null and numbers, becomes an empty string, so
            // each new cell holds a string value.
            string[] args = new string[parms.Length];

            for (int i = 0; i < parms.Length; i++)
            {
                if (parms[i] is string)
                {
                    args[i] = parms[i] as string;
                }
                else
                {
                    args[i] = "";
                }
            }

            this.Rows.Add(args);
        }

        void SetupSampleGrid()
        {
            // Rows are created before the controls because AddControl rejects positions in rows
            // that do not exist yet.
            Rows.Clear();

            Init("Node Name", "Type",       "Weight Type",          "Weight"       );
            AddRow("Walk",    "Clip",       "Fixed",                "0.5"          );
            AddRow("Run",     "Clip",       "Variable",             "runFastAmt"   );
            AddRow("Skip",    "Blend",      "Fixed",                "0.5"          );
            AddRow("WalkMovingArms","Behavior","Fixed",             "movingArmWeight");

            for (int r = 0; r < 4; r++)
            {
                // Every row gets a Button in column 2 and a NumericUpDown in column 1.
                AddControl(new Button(), 2, r );
                AddControl(new NumericUpDown(), 1, r );
            }

            CellFormatting += new DataGridViewCellFormattingEventHandler(dgv_CellFormatting);
        }

        private void dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
        }

        //
        // On keyboard input we need to be sure that the message really is destined for us with our custom cell editing controls. With
        // help from IMessage filter we can capture WM_KEYDOWN events before they hit our cell controls and see if they are for us.
        //
        public bool DoWeHaveTheFocus()
        {
            // True only when focus is inside the grid's parent and sits on the grid, inside it, or
            // inside a registered cell control. The cell controls are siblings of the grid, so
            // checking ContainsFocus on the grid alone would miss them.
            if (Parent == null)
            {
                return false;
            }

            if (Parent.ContainsFocus)
            {
                if (Focused || ContainsFocus)
                {
                    return true;
                }
                foreach (ControlInfo ci in m_controls)
                {
                    if (ci.Ctl.Focused || ci.Ctl.ContainsFocus)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //
        // This function gets windows messags before they hit the app's WndProcs so that we can
        // determine if WM_KEYDOWN events are really intended for us or for our children.
        //
        const int WM_KEYDOWN = 0x100;

        /// <summary>
        /// Returning true swallows the message, so neither the grid nor the focused child handles
        /// it; false lets normal dispatch go on. The filter sees keys for the whole application, so
        /// each branch acts only when focus is in this grid or its cells, either directly or
        /// through GetCurrentCell failing.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_KEYDOWN)
            {
                Keys key = (Keys)(int)m.WParam;
                if (key == Keys.Tab)
                {
                    if (Focused)
                    {
                        // With the grid itself focused and a selection mode other than CellSelect,
                        // Tab is swallowed outright and moves focus nowhere.
                        if (SelectionMode != DataGridViewSelectionMode.CellSelect)
                        {
                            return true;
                        }
                        else
                        {
                            if (DoWeHaveTheFocus())
                            {
                                // Only Shift alone reverses direction. Ctrl+Shift+Tab does not
                                // equal Keys.Shift, so it moves forward.
                                bool backwards = Control.ModifierKeys == Keys.Shift;
                                // When no current cell can be found, the Tab goes on to normal
                                // handling.
                                if (!MoveToNextCell(backwards))
                                {
                                    return false;
                                }
                                return true;
                            }
                        }
                    }
                    else if (DoWeHaveTheFocus())
                    {
                        bool backwards = Control.ModifierKeys == Keys.Shift;
                        if (!MoveToNextCell(backwards))
                        {
                            return false;
                        }
                        return true;
                    }
                }
                else if (key == Keys.PageDown)
                {
                    // Consumed whenever a current cell is found, even when no other row qualifies
                    // and the move lands back on the starting cell.
                    return MoveToNextRow(false);
                }
                else if (key == Keys.PageUp)
                {
                    return MoveToNextRow(true);
                }
                else if (key == Keys.Enter) // toggle checkboxes
                {
                    if (DoWeHaveTheFocus())
                    {
                        Control c = GetControl(m_col, m_row);
                        CheckBox chk = c as CheckBox;
                        if (chk != null)
                        {
                            // The checkbox is detached and re-added around the toggle.
                            // m_togglingCheckbox keeps AddControl from overwriting the saved
                            // highlight colour and makes OnEnter ignore the Focus call below.
                            m_togglingCheckbox = true;
                            RemoveControl(m_col, m_row);
                            chk.Checked        = !chk.Checked;
                            this.AddControl(chk,  m_col, m_row);
                            this.Focus();
                            m_togglingCheckbox = false;
                            return true;
                        }
                    }
                }
                else if (key == Keys.Left || key == Keys.Right || key == Keys.Up || key == Keys.Down)
                {
                    // If the grid itself has focus, the arrow key is swallowed. If a cell control
                    // has focus, the key is re-sent to the first TextBox among its direct
                    // children, or to the control itself when it has no children. A control with
                    // children but no TextBox gets the original message.
                    if (Visible)
                    {
                        // keydown came in from the wrong parent...so pass it on down
                        if (Focused)
                        {
                            return true;
                        }
                        else if (ContainsFocus)
                        {
                            foreach (ControlInfo ci in m_controls)
                            {
                                if (ci.Ctl.Focused || ci.Ctl.ContainsFocus)
                                {
                                    if (ci.Ctl.Controls.Count > 0)
                                    {
                                        foreach (Control c in ci.Ctl.Controls)
                                        {
                                            if (c is TextBox)
                                            {
                                                SendMessage(c.Handle, WM_KEYDOWN, m.WParam, m.LParam);
                                                return true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        SendMessage(ci.Ctl.Handle, WM_KEYDOWN, m.WParam, m.LParam);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        //
        // Move to the next cell in the right (Backwards==false) or left (Backwards == true) direction
        //
        private bool MoveToNextCell(bool backwards)
        {
            // After the ellipsis special case, cells are walked in reading order, or in reverse,
            // and cells without a visible registered control are skipped. The walk wraps from the
            // last column to the next row and from the last row to the first, and it stops at a
            // cell with a visible control or back at the start.
            int row, col;
            bool isChildControl;
            if (!GetCurrentCell(out row, out col, out isChildControl))
            {
                return false;
            }

            // 1st, if we're on a hkEllipsisControl we have some extra logic
            Control c   = GetControl(col, row);
            hkEllipsisControl ec = c as hkEllipsisControl;
            if (ec != null)
            {
                // Inside an ellipsis control, Tab first goes from its editing child to its button,
                // and Shift+Tab from the button back to the child, before the focus leaves the
                // cell.
                if (!backwards && ec.ChildControl.ContainsFocus)
                {
                    ec.ChildButton.Focus();
                    return true;
                }
                else if (backwards && ec.ChildButton.ContainsFocus)
                {
                    ec.ChildControl.Focus();
                    return true;
                }
            }

            // Example with 4 columns and 3 rows: forward from column 3, row 2 the next candidate
            // is column 0, row 0. Backward from column 0, row 0 it is column 3, row 2.
            int startCol = col;
            int startRow = row;
            bool found   = false;
            do
            {
                if (backwards)
                {
                    if (col == 0)
                    {
                        col = this.Columns.Count - 1;
                        if (row == 0)
                        {
                            row = this.Rows.Count - 1;
                        }
                        else
                        {
                            row--;
                        }
                    }
                    else
                    {
                        col--;
                    }
                }
                else
                {
                    // go from left to right, top to bottom, then to next row, left to right...
                    if (col == Columns.Count - 1)
                    {
                        col = 0;
                        if (row == Rows.Count - 1)
                        {
                            row = 0;
                        }
                        else
                        {
                            row++;
                        }
                    }
                    else
                    {
                        col++;
                    }
                }

                Control ctrl = GetControl(col, row);
                ControlInfo ci = findControlInfo(ctrl);
                if (ci != null && !ci.Hide)
                {
                    found = true;
                }

                // Returning to the start ends the loop, so a grid with no other visible control
                // cell stays on the current cell.
                if (col == startCol && row == startRow)
                {
                    found = true;
                }
            } while (!found);

            if (!MoveToCell(col, row, true))
            {
                return false;
            }

            // Entering an ellipsis cell backwards focuses its button, so Shift+Tab reaches the
            // part that forward Tab visits last.
            if (backwards)
            {
                Control ctrl = GetControl(col, row);
                if (ctrl is hkEllipsisControl)
                {
                    hkEllipsisControl ecl = ctrl as hkEllipsisControl;
                    ecl.ChildButton.Focus();
                }
            }
            return true;
        }

        //
        // Go to the next row above it, or below it if we're going forwards
        //
        private bool MoveToNextRow(bool backwards)
        {
            // Walks up or down one row at a time in the same column, looking for a visible control
            // cell. If none lies between the start and the top or bottom edge, the walk returns to
            // the starting cell; it does not wrap. Example: in 5 rows where this column has a
            // control only in row 3, going down from row 1 lands on row 3, while going up from row
            // 1 returns to row 1.
            int row, col;
            bool isChildControl;
            if (!GetCurrentCell(out row, out col, out isChildControl))
            {
                return false;
            }

            int startCol = col;
            int startRow = row;
            bool found   = false;
            do
            {
                if (backwards)
                {
                    if (row != 0)
                    {
                        row--;
                    }
                    else
                    {
                        col    = startCol;
                        row    = startRow;
                        found  = true;
                    }
                }
                else
                {
                    if (row != Rows.Count - 1)
                    {
                        row++;
                    }
                    else
                    {
                        col    = startCol;
                        row    = startRow;
                        found  = true;
                    }
                }

                Control ctrl = GetControl(col, row);
                ControlInfo ci = findControlInfo(ctrl);
                if (ci != null && !ci.Hide)
                {
                    found = true;
                }
                else if (col == startCol && row == startRow)
                {
                    found = true;
                }
                else if (row == Rows.Count - 1)
                {
                    col    = startCol;
                    row    = startRow;
                    found  = true;
                }
            } while (!found);

            if (!MoveToCell(col, row, true))
            {
                return false;
            }

            return true;
        }

        //
        // Get the current cell the user is on
        //
        public bool GetCurrentCell(out int row, out int col, out bool isChildControl)
        {
            // Resolved in three steps: the grid's CurrentCell when the grid has focus; otherwise
            // the registered control that holds focus; otherwise CurrentCell again when focus is
            // in one of the grid's own child controls. isChildControl is true only in the second
            // case. When none applies, row and col stay -1 and the result is false.
            row = col = -1;
            isChildControl = false;
            if (Focused)
            {
                if (CurrentCell != null)
                {
                    DataGridViewCell cell = CurrentCell;
                    row = cell.RowIndex;
                    col = cell.ColumnIndex;
                }
            }
            else
            {
                foreach (ControlInfo ci in m_controls)
                {
                    if (ci.Ctl.Focused || ci.Ctl.ContainsFocus)
                    {
                        row    = ci.Row;
                        col    = ci.Col;
                        isChildControl = true;
                        break;
                    }
                }
            }

            if (row == -1)
            {
                foreach (Control c in this.Controls)
                {
                    if (c.Focused || c.ContainsFocus)
                    {
                        if (CurrentCell == null)
                        {
                            // This can happen when you click on a row and then push back-tab
                            break;
                        }

                        DataGridViewCell cell = CurrentCell;
                        row = cell.RowIndex;
                        col = cell.ColumnIndex;
                        break;
                    }
                }
            }

            if (row == -1)
            {
                return false;
            }

            return true;
        }

        public void HiliteCell(int col, int row)
        {
            // Bounds are rechecked because rows or columns may have been removed since this cell
            // was highlighted.
            if (this.m_row >= 0 && m_row < Rows.Count && m_col >= 0 && m_col < Columns.Count)
            {
                // Restore the previous cell's color
                Control c = GetControl(m_col, m_row);
                if (c != null)
                {
                    c.BackColor = m_color;
                    c.Update();
                }
                else
                {
                    Rows[m_row].Cells[m_col].Style.BackColor = m_color;
                }
            }

            this.m_row = -1;
            this.m_col = -1;
            m_color    = Color.FromArgb(255, 0, 0);

            // Coordinates out of range, including -1, leave nothing highlighted. The colour saved
            // is the control's own colour, or the cell style's; a style without its own colour
            // saves Color.Empty, which puts back the inherited look when restored.
            if (row >= 0 && row < Rows.Count && col >= 0 && col < Columns.Count)
            {
                this.m_row = row;
                this.m_col = col;

                Control c = GetControl(m_col, m_row);
                if (c != null)
                {
                    m_color    = c.BackColor;
                    c.BackColor = Color.FromArgb(210, 230, 255);
                    c.Update();
                }
                else
                {
                    m_color = Rows[m_row].Cells[m_col].Style.BackColor;
                    Rows[m_row].Cells[m_col].Style.BackColor = Color.FromArgb(210, 230, 255);
                }
            }
        }

        public bool SelectProperty(string pName)
        {
            // An empty name never matches. A null name passes this guard but matches no cell,
            // because only string values are compared.
            if (pName == "")
            {
                return false;
            }

            for (int r = 0; r < Rows.Count; r++)
            {
                if ((this.Rows[r].Cells[0].Value is string) && (Rows[r].Cells[0].Value as string) == pName)
                {
                    // Lands on the last column of the first row whose column 0 equals pName, then
                    // focuses the grid.
                    MoveToCell(Columns.Count-1, r, true);
                    Focus();
                    return true;
                }
            }

            return false;
        }

        bool m_togglingCheckbox = false;
        /// <summary>
        /// Nesting counter raised around every programmatic current-cell or focus change, so the
        /// ChildGotFocus calls those changes cause do not run MoveToCell again.
        /// </summary>
        int  m_ignoreChildFocus = 0;

        //
        // Move to the given cell. Select (set focus) only if boolean set to true.
        //
        public bool MoveToCell(int col, int row, bool selectIt)
        {
            // The highlight moves before the range check, so an out-of-range target clears the
            // highlight and then returns false.
            HiliteCell(col, row);
            if (row < 0 || row >= Rows.Count || col < 0 || col >= Columns.Count)
            {
                return false;
            }

            m_ignoreChildFocus++;
            // SetCurrentCellAddressCore is DataGridView's protected setter for the current cell.
            // The counter is lowered on both paths, so a refusal leaves it balanced.
            if (!SetCurrentCellAddressCore(col, row, true, false, false))
            {
                m_ignoreChildFocus--;
                return false;
            }
            m_ignoreChildFocus--;

            if (CurrentCell != null)
            {
                CurrentCell.Selected = true;
            }

            // When the cell has a control, the grid selection is cleared and HiliteCell's colour
            // on the control marks the cell instead.
            Control ctrl = GetControl(col, row);
            if (ctrl != null)
            {
                if (CurrentCell != null)
                {
                    CurrentCell.Selected = false;
                }
                if (selectIt)
                {
                    m_ignoreChildFocus++;
                    if (ctrl.CanFocus)   { ctrl.Focus(); }
                    if (ctrl.CanSelect)  { ctrl.Select(); }
                    // A UserControl that cannot take focus itself has focus passed to its first
                    // child.
                    if (!ctrl.CanFocus && !ctrl.CanSelect && ctrl is UserControl)
                    {
                        UserControl userCtrl = ctrl as UserControl;
                        if (userCtrl.Controls.Count > 0)
                        {
                            Control c = userCtrl.Controls[0];
                            if (c.CanFocus )   { c.Focus();  }
                            if (c.CanSelect)   { c.Select(); }
                        }
                    }
                    m_ignoreChildFocus--;
                }
            }
            else if (selectIt)
            {
                // A cell without a control puts focus on the grid itself.
                if (this.CanFocus)   { this.Focus();  }
                if (this.CanSelect)  { this.Select(); }
            }
            return true;
        }

        /// <summary>
        /// Deselects the current cell when focus leaves; OnEnter selects it again.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (CurrentCell != null)
            {
                CurrentCell.Selected = false;
            }
        }

        bool m_inEnter = false;

        //
        // Whenever the grid gets the focus we need to pay attention to our cell
        // auto-editing controls.
        //
        // When you modify this function, remember that it must work for:
        // 1. When a particular cell gets focus.
        // 2. When a particular textbox child of a given cell gets focus.
        // 3. When you drag and drop (or otherwise move) a cell then need to reset the location on a child.
        //
        protected override void OnEnter(EventArgs e)
        {
            // m_inEnter blocks re-entry from the Visible toggle below. m_togglingCheckbox
            // suppresses the whole handler while Enter is re-adding a checkbox.
            if (m_inEnter || m_togglingCheckbox)
            {
                return;
            }
            base.OnEnter(e);

            try
            {
                // Any exception from selecting the cell is swallowed so that the child focus and
                // highlight steps still run.
                if (CurrentCell != null) { CurrentCell.Selected = true; }
            }
            catch (Exception)
            {
            }

            // One of us is getting focus.
            // If we are a child with our own child control push focus down to it'll.
            PossiblySelectChildControl();

            // If we got focus let's hilite our cell at last.
            HiliteCell(CurrentCellAddress.X, CurrentCellAddress.Y);

            // The cell control that now holds focus is hidden and shown again. m_inEnter is set
            // meanwhile because this can raise focus changes that reach OnEnter again.
            foreach (ControlInfo ci in m_controls)
            {
                if (ci.Ctl.Focused || ci.Ctl.ContainsFocus)
                {
                    m_inEnter = true;
                    ci.Ctl.Visible = false;
                    ci.Ctl.Visible = true;
                    m_inEnter = false;
                    break;
                }
            }
        }

        //
        // Just follow the datagrid's current cell as we tab around the view.
        //
        protected override void OnCurrentCellChanged(EventArgs e)
        {
            // Every current-cell change, whether from clicks, keys or MoveToCell, pushes focus
            // into the new cell's control and moves the highlight with it.
            base.OnCurrentCellChanged(e);
            PossiblySelectChildControl();
            HiliteCell(CurrentCellAddress.X, CurrentCellAddress.Y);
        }

        /// <summary>
        /// Returns true when the current cell has a registered control and focus was sent to it, or
        /// to a UserControl's first child; returns false otherwise. The counter keeps ChildGotFocus
        /// from bouncing back into MoveToCell.
        /// </summary>
        private bool PossiblySelectChildControl()
        {
            // If we are a child with our own child control push focus down to it'll.
            if (CurrentCell != null)
            {
                Control childCtrl = GetControl(CurrentCellAddress.X, CurrentCellAddress.Y);

                if (childCtrl != null)
                {
                    m_ignoreChildFocus++;

                    // Annoying: if the current cell is hilited then it will stay visible even when the child gets the focus!
                    // hence we have to set it to be un-selected before we set the focus onto the child.
                    CurrentCell.Selected = false;
                    if (childCtrl.CanFocus)  { childCtrl.Focus(); }
                    if (childCtrl.CanSelect) { childCtrl.Select();}
                    if (!childCtrl.CanFocus && !childCtrl.CanSelect && childCtrl is UserControl)
                    {
                        UserControl userCtrl = childCtrl as UserControl;
                        if (userCtrl.Controls.Count > 0)
                        {
                            Control c = userCtrl.Controls[0];
                            if (c.CanFocus)  { c.Focus(); }
                            if (c.CanSelect) { c.Select();}
                        }
                    }
                    m_ignoreChildFocus--;
                    return true;
                }
            }
            return false;
        }

        //
        // We don't want scroll wheel scrolling of unfocused panels.
        //
        // The bug:
        // datagridview scrolls scrolls an unfocused panel under the cursor: eg if you roll the mouse over a datagridview,
        // and its panel behind it, OR if you set up a split container
        // https://connect.microsoft.com/VisualStudio/feedback/details/636670
        // If you edit a vert sliders for both datagridviews and all of their datapanels then
        // whenever the cursor is over a panel, that panel (the one under it) will set the focus
        // into itself! Stealing focus from whatever is nearby. This is crazy making.
        //
        // So we just disable datagridview's mousewheel line scolling code by not calling it here.
        //
        protected override void OnMouseWheel(MouseEventArgs e)
        {
        }

        // This function is called whenever a child under ourselves gets the focus, which can happen
        // due to a tab meme (done in a OnKeyDown callback). We refocus appropriately.
        private void ChildGotFocus(object obj, System.EventArgs e)
        {
            // Runs only for focus changes this class did not make, such as a click into a cell
            // control. It moves the current cell to that control's cell without refocusing it. If
            // no cell is found, row and col are -1, and MoveToCell clears the highlight and
            // returns false.
            if (m_ignoreChildFocus == 0)
            {
                // refocus the current text group element
                int row, col;
                bool isChild;
                GetCurrentCell(out row, out col, out isChild);
                MoveToCell(col, row, false);
            }
        }

        // Fix an annoying bug in the MS code, wherein scrolling with the scroll bar, when the datagridview isn't
        // focused, causes a hard crash.
        protected bool m_bVerticalScrollNotFocusedLocked = false;

        /// <summary>
        /// Only ScrollEventArgs are handled, and only while the grid lacks focus. The grid is
        /// focused, the scrollbar value saved before that is written back, and then the event's new
        /// value is applied as the first displayed row or column. The lock flag ignores scroll
        /// events raised by these assignments.
        /// </summary>
        protected void FixMSScrollBugCallback(object obj, System.EventArgs e)
        {
            if (!Focused)
            {
                if (!m_bVerticalScrollNotFocusedLocked)
                {
                    ScrollEventArgs scrollArgs = e as ScrollEventArgs;
                    if (scrollArgs != null)
                    {
                        m_bVerticalScrollNotFocusedLocked = true;

                        int vval = VerticalScrollBar.Value;
                        int hval = HorizontalScrollBar.Value;
                        Focus();
                        if (scrollArgs.ScrollOrientation == ScrollOrientation.VerticalScroll)
                        {
                            VerticalScrollBar.Value = vval;
                            FirstDisplayedScrollingRowIndex = scrollArgs.NewValue;
                        }
                        if (scrollArgs.ScrollOrientation == ScrollOrientation.HorizontalScroll)
                        {
                            HorizontalScrollBar.Value           = hval;
                            FirstDisplayedScrollingColumnIndex  = scrollArgs.NewValue;
                        }
                        m_bVerticalScrollNotFocusedLocked = false;
                    }
                }
            }
        }

        // The controls to put in the cells of the table
        class ControlInfo
        {
            /// <summary>
            /// One entry per placed control: its cell, whether WM_PAINT should keep it hidden, and
            /// how it docks within the cell.
            /// </summary>
            public int           Row = -1;
            public int           Col = -1;
            public Control       Ctl;
            public bool          Hide;
            public DockStyle     Dock;
        }

        /// <summary>
        /// Ordered registry of cell controls. Lookups return the first match, and WM_PAINT places
        /// the controls in this order.
        /// </summary>
        List<ControlInfo> m_controls = new List<ControlInfo>();
    }
}
