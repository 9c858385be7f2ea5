/*
 * Lets a tree view hold several selected nodes at once by painting them in the system highlight
 * colours instead of using the built-in selection. When multi-select is on, OnBeforeSelect cancels
 * every native selection and records the clicked node in m_selectedNodes. It toggles the node when
 * only Control is held and replaces the list otherwise. SelectedNode and SelectedNodes then read
 * and write that list, while HiliteNode and HiliteNodes are where node colours change, with the
 * old list unhighlighted before it is cleared. With multi-select off, the properties defer to the
 * base selection, and typing a letter jumps to the next root node that starts with it in either
 * mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace CustomControls
{
    public class hkMultiSelectTreeView : TreeView
    {
        /// <summary>
        /// One-shot flags for single-select mode: the first selection attempt colours the node and
        /// sets m_didHiliteFirstNode, the next clears colour highlights from root nodes and sets
        /// m_didUnhiliteNodes, and after that OnBeforeSelect leaves selection entirely to the base
        /// tree view.
        /// </summary>
        private bool m_didHiliteFirstNode;
        private bool m_didUnhiliteNodes;

        /// <summary>
        /// Multi-select is on by default; toggling it only changes which store the selection
        /// properties read, and nothing is moved between m_selectedNodes and the base selection.
        /// </summary>
        protected bool m_enableMultiSelect = true;
        /// <summary>
        /// Nodes in selection order; index 0 is what SelectedNode returns in multi-select mode, and
        /// the SelectedNodes getter hands out this same instance.
        /// </summary>
        protected List<TreeNode> m_selectedNodes = new List<TreeNode>();

        public hkMultiSelectTreeView()
            : base()
        {
            InitializeComponent();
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

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        // Make sure the selected item can be seen.  Returns true if we
        // actually had to change the scrolling and invalidate.
        //
        public bool MakeSureSelectedItemCanBeSeen()
        {
            if (m_enableMultiSelect)
            {
                // This would require a total redraw one day.
                return false;
            }

            if (SelectedNode == null)
            {
                return false;
            }
            else
            {
                // Only root-level nodes are searched, so for a selected child node the loop finds
                // nothing and false is returned.
                for (int i = 0; i < this.Nodes.Count; i++)
                {
                    if (this.Nodes[i] == SelectedNode)
                    {
                        // The top of the view is set five nodes above the selection, clamped at
                        // the first node: a selection at index 8 makes index 3 the top node, one
                        // at index 2 makes index 0 the top.
                        int nodeIndex = (i - 5 >= 0) ? i - 5 : 0;
                        TopNode = this.Nodes[nodeIndex];
                        return true;
                    }
                }
            }

            return false;
        }

        public bool EnableMultiSelect
        {
            get
            {
                return m_enableMultiSelect;
            }
            set
            {
                m_enableMultiSelect = value;
            }
        }

        // Set highlighting of nodes without changing the list of selected items.
        //
        public void HiliteNodes(bool hilite)
        {
            if (m_enableMultiSelect)
            {
                HiliteNodes(m_selectedNodes, hilite);
            }
            else
            {
                // In this branch the overriding SelectedNode reads the base selection, so that
                // single node is coloured.
                HiliteNode(this.SelectedNode, hilite);
            }
        }

        /// <summary>
        /// Declared with new rather than override, so code that holds this control as a plain
        /// TreeView still reads and writes the native selection, not m_selectedNodes.
        /// </summary>
        public new TreeNode SelectedNode
        {
            get
            {
                if (m_enableMultiSelect)
                {
                    if ((m_selectedNodes != null) &&
                        (m_selectedNodes.Count >= 1))
                    {
                        // The first recorded node counts as the selection: the earliest
                        // Control-clicked node still selected, or the node last assigned through
                        // this setter.
                        return m_selectedNodes[0];
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return base.SelectedNode;
                }
            }
            set
            {
                if (m_enableMultiSelect)
                {
                    // The old nodes must be unhighlighted before the list is cleared, otherwise
                    // they would keep the highlight colours with nothing left to reset them;
                    // assigning null leaves nothing selected.
                    HiliteNodes(m_selectedNodes, false);
                    m_selectedNodes.Clear();
                    if (value != null)
                    {
                        m_selectedNodes.Add(value);
                    }
                    HiliteNodes(m_selectedNodes, true);
                }
                else
                {
                    base.SelectedNode = value;
                }
            }
        }

        public List<TreeNode> SelectedNodes
        {
            get
            {
                if (m_enableMultiSelect)
                {
                    return m_selectedNodes;
                }
                else
                {
                    // In single-select mode the shared list is rebuilt from the native selection
                    // on every read and holds zero or one node; node colours are not touched here.
                    m_selectedNodes.Clear();
                    if (base.SelectedNode != null)
                    {
                        m_selectedNodes.Add(base.SelectedNode);
                    }
                    return m_selectedNodes;
                }
            }
            set
            {
                // Works the same in both modes. The passed list itself becomes the store, not a
                // copy, so later changes the caller makes to it show up in SelectedNodes; passing
                // null leaves the selection empty; passing the store itself back keeps its nodes.
                HiliteNodes(m_selectedNodes, false);
                if (value != m_selectedNodes)
                {
                    m_selectedNodes.Clear();
                }
                if (value != null)
                {
                    m_selectedNodes = value;
                }
                HiliteNodes(m_selectedNodes, true);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // KeyPress handlers run first, and if one of them handled the key, no letter search
            // happens.
            base.OnKeyPress(e);
            if (e.Handled)
            {
                return;
            }

            // Root nodes are searched in order for text starting with the typed character,
            // ignoring case. Matches up to and including the current node only fill firstNode; the
            // first match after it is selected. Example: roots Apple, Bob, Avocado with Apple
            // selected and 'a' typed: Apple is remembered and passed, Bob is skipped and Avocado
            // is selected. Typing 'a' again finds no match after Avocado, so the search wraps back
            // to Apple.
            System.Collections.IEnumerator nodeEnum = Nodes.GetEnumerator();
            bool searchingForSelectedNode = true;
            bool done = false;
            TreeNode firstNode = null;
            while (nodeEnum.MoveNext())
            {
                TreeNode node = nodeEnum.Current as TreeNode;
                String nodeName = node.Text;

                if ((nodeName.Length > 0) &&
                    (Char.ToLower(nodeName[0]) == Char.ToLower(e.KeyChar)))
                {
                    if (!searchingForSelectedNode)
                    {
                        done = true;
                        SelectedNode = node;
                        break;
                    }

                    if (firstNode == null)
                    {
                        // Save it in case we need to circle back and select the first one
                        // with this letter.
                        firstNode = node;
                    }
                }

                // With nothing selected this never fires, so the wrap-around picks the first
                // matching root.
                if (searchingForSelectedNode && (node == SelectedNode))
                {
                    // We've passed the item we're currently on.
                    searchingForSelectedNode = false;
                }
            }

            if (!done && (firstNode != null))
            {
                // Circle back and select the first.
                //
                SelectedNode = firstNode;
            }

            // The key is marked handled even when nothing matched, which keeps the native tree
            // view from also acting on the character.
            e.Handled = true;
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);

            // Nodes whose text colour is exactly Color.Gray can't be selected in either mode; this
            // check comes before everything else.
            if (e.Node.ForeColor == Color.Gray)
            {
                e.Cancel = true;
                return;
            }

            if (!m_enableMultiSelect)
            {
                if (!m_didHiliteFirstNode && e.Node != null)
                {
                    HiliteNode(e.Node, true);
                    m_didHiliteFirstNode = true;
                }
                else if (!m_didUnhiliteNodes && e.Node != null)
                {
                    UnhiliteAnyNodes();
                    m_didUnhiliteNodes = true;
                }
                // Returning without setting e.Cancel lets the native selection go ahead in
                // single-select mode.
                return;
            }

            // Only Control on its own counts; Control together with Shift or Alt falls through to
            // the plain-click path and replaces the selection.
            if (Control.ModifierKeys == Keys.Control)
            {
                if (!m_selectedNodes.Contains(e.Node))
                {
                    m_selectedNodes.Add(e.Node);
                    HiliteNode(e.Node, true);
                }
                else
                {
                    m_selectedNodes.Remove(e.Node);
                    HiliteNode(e.Node, false);
                }
            }
            else
            {
                HiliteNodes(m_selectedNodes, false);
                m_selectedNodes.Clear();

                m_selectedNodes.Add(e.Node);

                HiliteNode(e.Node, true);
            }

            // Cancelling keeps the native selection unchanged, so in multi-select mode the
            // selection exists only as m_selectedNodes and the colours set by HiliteNode.
            e.Cancel = true;
        }

        /// <summary>
        /// Colours that mark selected nodes, taken from the system colours when the control is
        /// created.
        /// </summary>
        private Color m_hiliteBackColor = SystemColors.Highlight;
        private Color m_hiliteForeColor = SystemColors.HighlightText;

        /// <summary>
        /// Walks root nodes only and resets every one whose colours equal the system highlight
        /// pair, whether or not it is in m_selectedNodes.
        /// </summary>
        protected void UnhiliteAnyNodes()
        {
            foreach (TreeNode node in this.Nodes)
            {
                if (node.BackColor == SystemColors.Highlight && node.ForeColor == SystemColors.HighlightText)
                {
                    node.BackColor = this.BackColor;
                    node.ForeColor = this.ForeColor;
                }
            }
        }

        /// <summary>
        /// Null is ignored, and each colour is written only when it differs. Unhighlighting
        /// restores the tree's own BackColor and ForeColor, not whatever colours the node had
        /// before it was highlighted.
        /// </summary>
        protected void HiliteNode(TreeNode n, bool hilite)
        {
            if (n == null)
            {
                return;
            }

            if (hilite)
            {
                if (n.BackColor != m_hiliteBackColor)
                {
                    n.BackColor = m_hiliteBackColor;
                }
                if (n.ForeColor != m_hiliteForeColor)
                {
                    n.ForeColor = m_hiliteForeColor;
                }
            }
            else
            {
                if (n.BackColor != BackColor)
                {
                    n.BackColor = BackColor;
                }
                if (n.ForeColor != ForeColor)
                {
                    n.ForeColor = ForeColor;
                }
            }
        }

        /// <summary>
        /// A null list is ignored; every node in it goes through HiliteNode.
        /// </summary>
        protected void HiliteNodes(List<TreeNode> nodes, bool hilite)
        {
            if (nodes == null)
            {
                return;
            }

            foreach (TreeNode n in nodes)
            {
                HiliteNode(n, hilite);
            }
        }
    }
}
