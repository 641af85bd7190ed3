/*
 * A TreeView that shows extra controls to the right of chosen nodes. mappedControls ties each node
 * to its controls, and setControlLocations places them again after scrolling, expanding,
 * collapsing, resizing, a visibility change, a mouse-down or a selection. Controls whose node is
 * not visible are hidden. Expanding, collapsing and clear also call determineWidth, which widens
 * the view to fit the widest node row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Ralrator.map
{
    public class CustomTreeView : TreeView {
        /// <summary>
        /// Kept in one field so the same delegate serves both Resize and VisibleChanged.
        /// </summary>
        private EventHandler resizeHandler;

        public event ScrollEventHandler Scroll;
        protected virtual void OnScroll(ScrollEventArgs e) {
            ScrollEventHandler handler = Scroll;
            if(handler != null) {
                handler(this, e);
            }
        }

        protected override void WndProc(ref Message m) {
            // The base handler runs first, so the tree has already scrolled when the controls are
            // placed from the new node bounds.
            base.WndProc(ref m);

            // 0x0114: Horizontal scroll
            // 0x0115: Vertical scroll
            // 0x020A: Mouse wheel
            // 0x020E: Horizontal mouse wheel
            if(m.Msg == 0x0114 || m.Msg == 0x0115 || m.Msg == 0x020A || m.Msg == 0x020E) {
                // The low word of WParam becomes the event type and the new value is always 0; the
                // handler attached in the constructor ignores both and only repositions controls.
                OnScroll(new ScrollEventArgs((ScrollEventType)(m.WParam.ToInt32() & 0xffff), 0));
            }
        }

        /// <summary>
        /// Controls for a node are laid out left to right in the order they were added.
        /// </summary>
        private Dictionary<TreeNode, List<Control>> mappedControls = new Dictionary<TreeNode, List<Control>>();

        public CustomTreeView() {
            resizeHandler = new EventHandler(CustomTreeView_Resize);
            Scroll += CustomTreeView_Scroll;
            AfterExpand += CustomTreeView_AfterExpand;
            AfterCollapse += CustomTreeView_AfterCollapse;
            MouseDown += CustomTreeView_MouseDown;
            Resize += resizeHandler;
            VisibleChanged += resizeHandler;
            AfterSelect += delegate { setControlLocations(); };
        }

        private void CustomTreeView_Resize(object sender, EventArgs e) {
            setControlLocations();
        }

        private void CustomTreeView_MouseDown(object sender, MouseEventArgs e) {
            setControlLocations();
        }

        private void CustomTreeView_AfterCollapse(object sender, TreeViewEventArgs e) {
            setControlLocations();
            determineWidth();
        }

        private void CustomTreeView_AfterExpand(object sender, TreeViewEventArgs e) {
            setControlLocations();
            determineWidth();
        }

        private void CustomTreeView_Scroll(object sender, ScrollEventArgs e) {
            setControlLocations();
        }

        private void determineWidth() {
            // The width only grows. For example, a node at X 20 with width 60 and controls 30 and
            // 40 wide needs 85 + 35 + 45 = 165, so a view 150 wide becomes 165.
            int maxWidth = Width;

            foreach(TreeNode node in mappedControls.Keys) {
                List<Control> ctrls = mappedControls[node];
                int width = node.Bounds.X + node.Bounds.Width + 5;
                foreach(Control c in ctrls) {
                    width += c.Width + 5;
                }
                if(width > maxWidth) {
                    maxWidth = width;
                }
            }

            Width = maxWidth;
            Refresh();
        }

        private void setControlLocations() {
            foreach(TreeNode node in mappedControls.Keys) {
                List<Control> ctrls = mappedControls[node];
                int xoff = node.Bounds.X + node.Bounds.Width + 5;
                foreach(Control c in ctrls) {
                    // Hides controls whose node is under a collapsed parent or scrolled out of
                    // view.
                    c.Visible = node.IsVisible;
                    Point loc = new Point();
                    loc.X = xoff;
                    // Labels sit one pixel lower than other controls.
                    if(c is Label) {
                        loc.Y = node.Bounds.Y + 3;
                    }
                    else {
                        loc.Y = node.Bounds.Y + 2;
                    }
                    c.Location = loc;
                    // Controls are packed with no gap, although determineWidth allows 5 pixels for
                    // each one.
                    xoff += c.Width;
                }
            }
        }

        public void addControl(TreeNode node, Control control) {
            if(mappedControls.ContainsKey(node)) {
                mappedControls[node].Add(control);
            }
            else {
                List<Control> ctrls = new List<Control>();
                ctrls.Add(control);
                mappedControls.Add(node, ctrls);
            }
            // Adding the control as a child of the tree makes its Location relative to the tree's
            // client area; it is not placed until the next event that calls setControlLocations.
            Controls.Add(control);
        }

        public void addNode(TreeNode node) {
            Nodes.Add(node);
        }

        public void clear() {
            foreach(List<Control> ctrls in mappedControls.Values) {
                foreach(Control c in ctrls) {
                    c.Dispose();
                }
            }
            mappedControls.Clear();
            Nodes.Clear();
            Controls.Clear();

            // With the map empty, the width stays as it is, because determineWidth starts from the
            // current Width.
            determineWidth();
        }
    }
}
