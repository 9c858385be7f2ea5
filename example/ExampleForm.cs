/*
 * The example program: one form that puts every control of the library on it, ready to use.
 * The label at the bottom reports what the buttons, panels and dialogs hand back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CustomControls;

namespace CustomControls.Example
{
    /// <summary>
    /// ExampleForm is both the demonstration program and the fixture the tests work on: they look
    /// up these controls by type and read Status to see which handler ran, so the texts and values
    /// set below are what the tests assert against.
    /// </summary>
    public class ExampleForm : Form
    {
        /// <summary>
        /// Status is public so the tests can read it, and every handler writes through Report, so
        /// it only ever holds the most recent message.
        /// </summary>
        public Label Status = new Label();

        public ExampleForm()
        {
            Text = "CustomControls example";
            ClientSize = new Size(900, 640);
            // Status sits at y 612 in the 640 high client area, below the lowest controls, which
            // end at 230 + 370 = 600.
            Status.SetBounds(10, 612, 880, 20);
            Controls.Add(Status);

            hkButton button = new hkButton();
            button.Text = "hkButton";
            button.Click += delegate { Report("hkButton clicked"); };
            Place(button, 10, 10, 110, 24);

            hkCheckBox check = new hkCheckBox();
            check.Text = "multi-edit error";
            Place(check, 130, 10, 130, 24);
            // With the mark switched on, the check box test expects a redder pixel at (6, 8) than
            // when it is off.
            check.ShowMultiEditError = true;

            hkToggleButton toggle = new hkToggleButton();
            toggle.Text = "hkToggleButton";
            Place(toggle, 270, 10, 110, 24);

            hkHatchButton hatch = new hkHatchButton();
            hatch.Text = "disabled";
            // The hatch test expects the hatch pattern only while the button is disabled, so it
            // starts out disabled.
            hatch.Enabled = false;
            Place(hatch, 390, 10, 100, 24);

            hkPushPinButton pin = new hkPushPinButton();
            // The negation reports the state the button is about to take: after the first click
            // the tests expect Checked to be true and the text "pinned: True", so Checked still
            // holds the old state when this handler runs.
            pin.Click += delegate { Report("pinned: " + !pin.Checked); };
            Place(pin, 500, 10, 24, 24);

            Button yesNo = new Button();
            yesNo.Text = "Yes/No/All...";
            yesNo.Click += delegate
            {
                // Whatever the dialog returns is joined to the text by string concatenation.
                Report("answer: " + hkYesNoAllForm.DoYesNoAllForm("Confirm", "Overwrite the file?"));
            };
            Place(yesNo, 540, 10, 110, 24);

            hkLabel label = new hkLabel();
            label.Text = "hkLabel";
            label.BorderColor = Color.Red;
            Place(label, 10, 45, 110, 24);

            hkPanel panel = new hkPanel();
            panel.BorderColor = Color.Blue;
            Place(panel, 130, 45, 110, 40);

            hkGradientPanel gradient = new hkGradientPanel();
            gradient.FirstColor = Color.White;
            gradient.SecondColor = Color.SteelBlue;
            Place(gradient, 250, 45, 110, 40);

            hkEaseCurveControl ease = new hkEaseCurveControl();
            // With EaseIn 0.2 and EaseOut 0.8 the ease test expects the curve to pass within 2
            // pixels of the control's centre; with 0.8 and 0.9 it expects it not to.
            ease.EaseIn = 0.2f;
            ease.EaseOut = 0.8f;
            Place(ease, 370, 45, 100, 60);

            hkDummyTextBox dummy = new hkDummyTextBox();
            // The tests type into this box and expect this text to be unchanged afterwards.
            dummy.Text = "typing is undone";
            Place(dummy, 480, 45, 130, 24);

            hkSpinnerControl spinner = new hkSpinnerControl();
            Place(spinner, 620, 45, 120, 24);
            // The spinner tests read these arguments as a start value of 0.5, a range of 0 to 1
            // that a drag stops at, a hard range of -10 to 10, and 0.25 as the value a right-click
            // restores.
            spinner.Init(0.5, 2, 0, 1, -10, 10, 0.25);
            // The handler is attached after Init, so the value that Init sets is never reported.
            spinner.ValueChanged += delegate { Report("spinner: " + spinner.Value); };

            hkEllipsisTextBox ellipsis = new hkEllipsisTextBox();
            ellipsis.Text = "read-only text";
            ellipsis.ToolTipText = "hkEllipsisTextBox";
            // The handler goes on the ellipsis button itself, so clicks in the text part do not
            // reach it.
            ellipsis.ChildButton.Click += delegate { Report("ellipsis of hkEllipsisTextBox"); };
            Place(ellipsis, 10, 115, 200, 24);

            hkEditableEllipsisTextBox editable = new hkEditableEllipsisTextBox();
            editable.Text = "editable text";
            // Text is read when the button is clicked, so the report shows whatever the user has
            // typed by then.
            editable.ChildButton.Click += delegate { Report("ellipsis of: " + editable.Text); };
            Place(editable, 220, 115, 200, 24);

            hkEllipsisComboBox combo = new hkEllipsisComboBox();
            combo.ChildComboBox.Items.AddRange(new object[] { "One", "Two" });
            // Selecting index 0 makes ChildComboBox.Text "One", which the ellipsis test expects in
            // the report.
            combo.ChildComboBox.SelectedIndex = 0;
            combo.ChildButton.Click += delegate { Report("ellipsis of: " + combo.ChildComboBox.Text); };
            Place(combo, 430, 115, 200, 24);

            hkCollapsePanel collapse = new hkCollapsePanel();
            GroupBox group = new GroupBox();
            group.Text = "      hkCollapsePanel";
            group.Controls.Add(new Label() { Text = "collapsible content", Location = new Point(10, 25), AutoSize = true });
            collapse.Controls.Add(group);
            // The collapse test expects this height of 100 to come back after a collapse to 25.
            Place(collapse, 640, 115, 250, 100);
            collapse.ButtonPressed += delegate { Report("collapsed: " + collapse.Collapsed); };

            hkMultiSelectTreeView tree = new hkMultiSelectTreeView();
            tree.Nodes.Add("Apple");
            tree.Nodes.Add("Bob");
            tree.Nodes.Add("Avocado");
            // Nodes.Add returns the new TreeNode, so its colour can be set in the same statement.
            tree.Nodes.Add("Greyed").ForeColor = Color.Gray;
            // The selection can change by mouse or by keyboard, so both events report the count.
            tree.MouseUp += delegate { Report("tree: " + tree.SelectedNodes.Count + " selected"); };
            tree.KeyUp += delegate { Report("tree: " + tree.SelectedNodes.Count + " selected"); };
            Place(tree, 10, 230, 150, 370);

            hkListView list = new hkListView();
            list.View = View.Details;
            Place(list, 170, 230, 360, 370);
            // SetupSampleGrid runs after Place; the list tests expect it to leave 16 hosted
            // controls and 4 columns.
            list.SetupSampleGrid();

            hkDataGridView grid = new hkDataGridView();
            Place(grid, 540, 230, 350, 370);
            // Init sets the two column headers and must come before AddRow; the rows become 0
            // Walk, 1 Run, 2 Skip and 3 Hop.
            grid.Init("Name", "Value");
            grid.AddRow("Walk", "0.5");
            grid.AddRow("Run", "fast");
            grid.AddRow("Skip", "");
            grid.AddRow("Hop", "1");
            hkEditableEllipsisTextBox cellBox = new hkEditableEllipsisTextBox();
            cellBox.Text = "cell text";
            // AddControl takes the column first and then the row, so this box covers the Value
            // cell of Run, the check box covers Skip and the number box covers Hop; Walk's value
            // stays plain cell text.
            grid.AddControl(cellBox, 1, 1);
            CheckBox cellCheck = new CheckBox();
            grid.AddControl(cellCheck, 1, 2);
            NumericUpDown cellNumber = new NumericUpDown();
            grid.AddControl(cellNumber, 1, 3);
        }

        private void Place(Control c, int x, int y, int w, int h)
        {
            // Bounds are set before the control joins the form, so it appears at its final place.
            c.SetBounds(x, y, w, h);
            Controls.Add(c);
        }

        private void Report(string text)
        {
            // Each report replaces the previous one.
            Status.Text = text;
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for clipboard, drag-and-drop and the
        /// common dialogs.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Visual styles have to be enabled before the first window is created.
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
