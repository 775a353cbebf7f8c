/*
 * Routes mouse and keyboard input from one Windows Forms control to a tree of gadgets, and draws
 * that tree through a renderer that can be swapped. Init hooks the control's events and creates
 * the top-level list, so it must run before Render or any input event. AddGadget and RemoveGadget
 * only queue changes under Lock; Render merges the queues into the list at the start of each
 * frame, so the list itself changes only during Render. Hit testing walks each tree with
 * PickGadget to find the deepest gadget under the pointer, and a mouse-down on it captures it for
 * dragging, clicking and keyboard focus. MyGadget keeps the geometry, colours, fade state and
 * event hooks that every widget shares, and its Location, Size and ClientRectangle setters keep
 * those three values in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Rendering;

namespace GraphicsGui
{
    public static class MyGui
    {
        /// <summary>
        /// The control whose input events are routed to gadgets. Init sets it.
        /// </summary>
        internal static Control Ctrl;

        /// <summary>
        /// The gadget under the pointer as of the last mouse move. It drives enter and leave events
        /// and is the target of mouse-down and double-click.
        /// </summary>
        private static MyGadget _mouseOverGadget;
        /// <summary>
        /// The gadget captured at mouse-down. It stays set until mouse-up even after the pointer
        /// leaves it, so a drag goes on outside the gadget's bounds.
        /// </summary>
        private static MyGadget _mouseDownGadget;

        /// <summary>
        /// Pointer offset from the captured gadget's Location at press time, so a drag keeps the
        /// grab point. For example, a gadget at (100,50) pressed at (110,60) gives (10,10), and
        /// moving to (200,80) then places it at (190,70).
        /// </summary>
        private static Point _downPos;

        /// <summary>
        /// Holds only top-level gadgets, and children are reached through each gadget's Controls.
        /// After a sort it is in ascending Layer order.
        /// </summary>
        private static List<MyGadget> Gadgets { get; set; }

        /// <summary>
        /// The renderer from the last Reset. Render() draws through it, so Reset must have run
        /// first.
        /// </summary>
        public static IRenderer Renderer { get; private set; }

        public static void Init(Control ctrl)
        {
            Gadgets = new List<MyGadget>();

            Ctrl = ctrl;

            Ctrl.MouseDoubleClick += Ctrl_MouseDoubleClick;
            Ctrl.MouseMove += OnMouseMove;
            Ctrl.MouseDown += OnMouseDown;
            Ctrl.MouseUp += OnMouseUp;

            Ctrl.KeyDown += Ctrl_KeyDown;
            Ctrl.KeyPress += Ctrl_KeyPress;
            Ctrl.PreviewKeyDown += Ctrl_PreviewKeyDown;
        }

        /// <summary>
        /// Render calls this only when a Layer setter has flagged a change. List.Sort is not
        /// stable, so gadgets with equal Layer may swap order between sorts.
        /// </summary>
        public static void UpdateLayer()
        {
            // Sorts ascending by Layer, so lower layers are drawn first and end up underneath.
            Gadgets.Sort((a, b) => a.Layer.CompareTo(b.Layer));
        }

        /// <summary>
        /// Returns a copy, so a caller can iterate it while later frames add or remove top-level
        /// gadgets.
        /// </summary>
        public static List<MyGadget> Controls {
            get {
                return Gadgets.ToList();
            }
        }

        // don't let anyone tread on my gadgets!
        public static object Lock = new object();

        /// <summary>
        /// Swaps the renderer and has every gadget and descendant rebuild its renderer-bound
        /// resources, such as fonts and textures. Gadgets still waiting in the add queue are not
        /// reset.
        /// </summary>
        public static void Reset(IRenderer r)
        {
            Renderer = r;
            foreach (var i in Gadgets)
            { 
                ResetGadget(i);
            }
        }

        /// <summary>
        /// Each frame runs in this order: pending removals, then pending adds, then a re-sort if
        /// any Layer changed, then each top-level tree is drawn. Lower layers are drawn first.
        /// </summary>
        public static void Render()
        {
            // Add and remove gadgets
            RemoveGadgets();
            AddGadgets();
            
            if(NeedsLayerUpdate)
            {
                NeedsLayerUpdate = false;
                UpdateLayer();
            }

            // Clears scaling and rotation left over from earlier drawing before any gadget paints.
            Renderer.Scaling = new SizeF(1, 1);
            Renderer.Rotation = 0;

            foreach (var i in Gadgets)
            {
                RenderGadget(i, i.Location);
            }
        }

        /// <summary>
        /// Draws one frame with another renderer. Gadgets are reset to it, drawn, and then reset
        /// back to the previous renderer so their resources match that one again. If there was no
        /// previous renderer, the new one stays current.
        /// </summary>
        public static void Render(IRenderer renderer)
        {
            var oldRenderer = Renderer;

            if (Renderer != renderer)
            {
                Reset(renderer);
            }

            Render();

            if (oldRenderer != null && Renderer != oldRenderer)
            {
                Reset(oldRenderer);
            }
        }

        /// <summary>
        /// Resets depth-first, with each gadget before its children and the children taken from
        /// last index to first.
        /// </summary>
        private static void ResetGadget(MyGadget g)
        {
            g.Reset(Renderer);
            if (g.Controls.Count > 0)
            {
                for (int i = g.Controls.Count - 1; i >= 0; i--)
                {
                    ResetGadget(g.Controls[i]);
                }
            }
        }

        /// <summary>
        /// loc is the gadget's absolute position in the control. Setting Origin to it lets OnPaint
        /// draw in local coordinates from (0,0), so a child at (10,5) under a parent at (100,50)
        /// draws with origin (110,55). A hidden gadget skips its whole subtree. Children are drawn
        /// from last index to first, so index 0 ends on top, which is where the Focus setter moves
        /// a focused child.
        /// </summary>
        private static void RenderGadget(MyGadget g, Point loc)
        {
            if (g.Visible)
            {
                Renderer.Origin = loc;

                g.OnPaint(Renderer);

                if (g.Controls.Count > 0)
                {
                    for (int i = g.Controls.Count - 1; i >= 0; i--)
                    {
                        var f = g.Controls[i];
                        RenderGadget(f, new Point(loc.X + f.Location.X, loc.Y + f.Location.Y));
                    }
                }
            }
        }

        /// <summary>
        /// Any Layer setter sets this. It starts true so the first Render sorts.
        /// </summary>
        internal static bool NeedsLayerUpdate = true;

        /// <summary>
        /// True from a mouse-down that hit a gadget until the next mouse-up. While it is set, a
        /// second press does not change the capture.
        /// </summary>
        private static bool _wasMouseDown = false;


        /// <summary>
        /// True while a captured draggable gadget follows the pointer. It is recomputed on every
        /// mouse move, so it clears on the first move after the capture ends.
        /// </summary>
        private static volatile bool _isDragging = false;

        public static bool IsDragging
        {
            get
            {
                return _isDragging;
            }
        }

        /// <summary>
        /// The gadget that receives keyboard events. A mouse-down on a gadget sets it, and a
        /// mouse-up whose press began over no gadget clears it.
        /// </summary>
        public static MyGadget _focusGadget = null;

        /// <summary>
        /// Hit tests each top-level tree in list order and takes the first hit. A MyPanel itself
        /// never becomes the target, but a child that PickGadget finds inside it can. Over a
        /// panel's empty area the search moves on to the next top-level gadget.
        /// </summary>
        public static void OnMouseMove(object sender, MouseEventArgs e)
        {
            MyGadget mouseOverGadget = null;

            foreach (var i in Controls)
            {
                var opGadget = PickGadget(i, e.X, e.Y);
                if (opGadget != null && !(opGadget is MyPanel))
                {
                    mouseOverGadget = opGadget;
                    break;
                }
            }

            // Moves the captured gadget so the grab offset is kept, with Move raised before the
            // change and Moved after it.
            if (_mouseDownGadget != null && _mouseDownGadget.Dragable)
            {
                _mouseDownGadget.OnMove(EventArgs.Empty);

                _mouseDownGadget.Location = new Point(e.Location.X - _downPos.X, e.Location.Y - _downPos.Y);

                _mouseDownGadget.OnMoved(EventArgs.Empty);
                _isDragging = true;
            }
            else
            {
                _isDragging = false;
            }

            // If the pointer stays on the same gadget, that gadget only gets MouseMove. Otherwise
            // the old gadget gets MouseLeave and the new one MouseEnter, and the move that enters
            // a gadget raises no MouseMove on it.
            if (_mouseOverGadget != null)
            {
                if (mouseOverGadget == _mouseOverGadget)
                {
                    _mouseOverGadget.OnMouseMove(e);
                    return;
                }
                else if (mouseOverGadget != _mouseOverGadget)
                {
                    _mouseOverGadget.OnMouseLeave(e);
                }
            }

            _mouseOverGadget = mouseOverGadget;

            if (_mouseOverGadget != null)
            {
                _mouseOverGadget.OnMouseEnter(e);
            }
        }

        /// <summary>
        /// A press over no gadget, or a press while another is held, is ignored. Otherwise the
        /// hovered gadget gets MouseDown, becomes captured with its grab offset recorded, and takes
        /// the focus.
        /// </summary>
        public static void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (_wasMouseDown || _mouseOverGadget == null)
            {
                return;
            }

            _wasMouseDown = true;
            _mouseOverGadget.OnMouseDown(e);

            _mouseDownGadget = _mouseOverGadget;
            _downPos = new Point(e.Location.X - _mouseDownGadget.Location.X, e.Location.Y - _mouseDownGadget.Location.Y);

            // The old focus holder is told first. If it is the same gadget being pressed again, it
            // gets LostFocus and then GotFocus.
            if (_focusGadget != null)
            {
                _focusGadget.Focus = false;
                _focusGadget.OnLostFocus(EventArgs.Empty);
            }

            // Setting Focus to true moves the gadget to index 0 of its parent's Controls, which
            // brings it to the top.
            _focusGadget = _mouseDownGadget;

            if (_focusGadget != null)
            {
                _focusGadget.Focus = true;
                _focusGadget.OnGotFocus(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Double-clicks go to the hovered gadget and change neither focus nor capture.
        /// </summary>
        private static void Ctrl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if(_mouseOverGadget != null)
            {
                _mouseOverGadget.OnMouseDoubleClick(e);
            }
        }
        
        /// <summary>
        /// MouseClick fires only when the release happens over the gadget that was pressed, and it
        /// fires before MouseUp. MouseUp goes to whatever gadget is hovered, which may differ from
        /// the pressed one. Releasing ends the capture.
        /// </summary>
        public static void OnMouseUp(object sender, MouseEventArgs e)
        {
            if(_wasMouseDown)
            {
                if (_mouseDownGadget != null && _mouseOverGadget == _mouseDownGadget)
                {
                    _mouseDownGadget.OnMouseClick(e);
                }

                if (_mouseOverGadget != null)
                {
                    _mouseOverGadget.OnMouseUp(e);
                }

                _mouseDownGadget = null;
                _wasMouseDown = false;
            }
            else
            {
                // Reached when the press began over no gadget. The focused gadget loses the focus
                // and no longer takes keyboard input.
                if (_focusGadget != null)
                {
                    _focusGadget.Focus = false;
                    _focusGadget.OnLostFocus(EventArgs.Empty);
                    _focusGadget = null;
                }
            }
        }

        private static void Ctrl_KeyDown(object sender, KeyEventArgs e)
        {
            if (_focusGadget != null)
            {
                _focusGadget.OnKeyDown(e);
            }
        }

        private static void Ctrl_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_focusGadget != null)
            {
                _focusGadget.OnKeyPress(e);
            }
        }

        /// <summary>
        /// Marking the arrow keys as input keys makes Windows Forms raise KeyDown for them rather
        /// than using them to move focus between controls.
        /// </summary>
        private static void Ctrl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            {
                e.IsInputKey = true;
            }
        }
        
        /// <summary>
        /// Queue of top-level gadgets waiting to be added. The volatile flag lets Render skip
        /// taking Lock when the queue is empty.
        /// </summary>
        private static volatile bool _hasGadgetsToAdd = false;
        private static List<MyGadget> _gadgetsToAdd = new List<MyGadget>();

        /// <summary>
        /// Merges the queue into the list and skips gadgets already in it, so adding a gadget twice
        /// leaves one entry.
        /// </summary>
        private static void AddGadgets()
        {
            if (_hasGadgetsToAdd)
            {
                lock (Lock)
                {
                    _hasGadgetsToAdd = false;
                    foreach (var i in _gadgetsToAdd)
                    {
                        if (!Gadgets.Contains(i))
                        {
                            Gadgets.Add(i);
                        }
                    }
                    _gadgetsToAdd.Clear();
                }
            }
        }

        /// <summary>
        /// Queue of top-level gadgets waiting to be removed, with a flag that works the same way as
        /// the add queue's.
        /// </summary>
        private static volatile bool _hasGadgetsToRemove = false;
        private static List<MyGadget> _gadgetsToRemove = new List<MyGadget>();

        /// <summary>
        /// Drops queued gadgets from the list and ignores any that are not in it. Render runs this
        /// before AddGadgets, so a gadget queued for both removal and adding in the same frame ends
        /// up present.
        /// </summary>
        internal static void RemoveGadgets()
        {
            if (_hasGadgetsToRemove)
            {
                lock (Lock)
                {
                    _hasGadgetsToRemove = false;
                    foreach (var i in _gadgetsToRemove)
                    {
                        if (Gadgets.Contains(i))
                        {
                            Gadgets.Remove(i);
                        }
                    }

                    _gadgetsToRemove.Clear();
                }
            }
        }
        
        /// <summary>
        /// Queues the gadget under Lock. It appears only after the next Render merges the queue.
        /// </summary>
        public static void AddGadget(MyGadget Gadget)
        {
            lock (Lock)
            {
                _hasGadgetsToAdd = true;
                _gadgetsToAdd.Add(Gadget);
            }
        }

        /// <summary>
        /// Dispose and the Parent setter call this for a gadget that has no parent.
        /// </summary>
        internal static void RemoveGadget(MyGadget Gadget)
        {
            lock (Lock)
            {
                _hasGadgetsToRemove = true;
                _gadgetsToRemove.Add(Gadget);
            }
        }

        /// <summary>
        /// x and y are in the coordinate space of g's parent, which is where ClientRectangle sits.
        /// A 1x1 rectangle that intersects ClientRectangle means the point is inside. Children are
        /// tested first, in index order (topmost drawn first), with the point shifted by g's
        /// Location. For g at (100,50), the point (115,58) is passed to its children as (15,8). A
        /// gadget that is disabled, hidden or has mouse events off hides its whole subtree from
        /// picking.
        /// </summary>
        public static MyGadget PickGadget(MyGadget g, int x, int y)
        {
            if (g.Enabled && g.Visible && g.MouseEventsEnabled)
            {
                Rectangle r = new Rectangle(x, y, 1, 1);
                if (Rectangle.Intersect(g.ClientRectangle, r) != Rectangle.Empty)
                {
                    foreach (var i in g.Controls)
                    {
                        MyGadget po = PickGadget(i, (x - g.Location.X), (y - g.Location.Y));
                        if (po != null)
                        {
                            return po;
                        }
                    }

                    return g;
                }
            }

            return null;
            
        }
    }

    /// <summary>
    /// Base for every widget. ClientRectangle is Location plus Size grown by Padding, and the same
    /// On* pattern raises each event.
    /// </summary>
    public class MyGadget : IDisposable
    {
        public event MouseEventHandler MouseClick = null;
        public event MouseEventHandler MouseDown = null;
        public event MouseEventHandler MouseEnter = null;
        public event MouseEventHandler MouseLeave = null;
        public event MouseEventHandler MouseMove = null;
        public event MouseEventHandler MouseUp = null;
        public event EventHandler Move = null;
        public event EventHandler Moved = null;
        public event EventHandler LocationChanged = null;
        public event EventHandler GotFocus = null;
        public event EventHandler LostFocus = null;
        public event KeyEventHandler KeyDown = null;
        public event KeyPressEventHandler KeyPress = null;
        public event EventHandler SizeChanged = null;
        public event MouseEventHandler MouseDoubleClick = null;

        /// <summary>
        /// Sets the defaults: a fully transparent white background, a white foreground, 12pt Arial
        /// and one-second fades. Setting Parent to null goes through its setter and queues a
        /// removal at MyGui, but Render removes before it adds, so a later AddGadget still shows
        /// the gadget.
        /// </summary>
        public MyGadget(string text)
        {
            Text = text;
            Font = new Font("Arial", 12, FontStyle.Regular);
            Name = string.Empty;
            Visible = true;
            Parent = null;
            Color = Color.White;
            BackColor = Color.FromArgb(0, Color.White);
            Controls = new List<MyGadget>();

            Alpha = 1.0f;
            FadeInTime = 1000;
            FadeOutTime = 1000;
            FadeDelay = 1000;
            BorderWidth = 1;
            Dragable = false;
            Enabled = true;
            Visible = true;
            Padding = new System.Windows.Forms.Padding(0);

            MouseEventsEnabled = true;

            Focus = false;
        }

        volatile bool _visible = true;

        private int _layer;

        /// <summary>
        /// Setting the layer flags MyGui to re-sort its top-level list at the next Render. Child
        /// order comes from Controls index, not from Layer.
        /// </summary>
        public int Layer
        {
            get
            {
                return _layer;
            }
            set
            {
                _layer = value;
                MyGui.NeedsLayerUpdate = true;
            }
        }

        public object Tag { get; set; }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        private bool disposed;

        /// <summary>
        /// Only the first call has an effect. The gadget detaches from its parent, or queues its
        /// removal from the top-level list when it has no parent, and then disposes every child.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (Parent != null)
                {
                    Parent.Controls.Remove(this);
                    Parent = null;
                }
                else
                {
                    MyGui.RemoveGadget(this);
                }

                // Each child's Dispose removes it from this Controls list, so a copy is enumerated.
                foreach (var i in Controls.ToList())
                {
                    i.Dispose();
                }
            }

            disposed = true;
        }

        #endregion

        /// <summary>
        /// Each On* method raises its event when handlers are attached. An override that skips the
        /// base call stops the event from being raised.
        /// </summary>
        public virtual void OnKeyDown(KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
        }

        public virtual void OnKeyPress(KeyPressEventArgs e)
        {
            if (KeyPress != null)
            {
                KeyPress(this, e);
            }
        }

        public virtual void OnMouseLeave(MouseEventArgs e)
        {
            if (MouseLeave != null)
            {
                MouseLeave(this, e);

            }
        }

        public virtual void OnMouseEnter(MouseEventArgs e)
        {
            if (MouseEnter != null)
            {
                MouseEnter(this, e);

            }
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
            if (MouseMove != null)
            {
                MouseMove(this, e);
            }
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
            if (MouseDown != null)
            {
                MouseDown(this, e);
            }
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
            if (MouseUp != null)
            {
                MouseUp(this, e);
            }
        }

        public virtual void OnMouseClick(MouseEventArgs e)
        {
            if (MouseClick != null)
            {
                MouseClick(this, e);
            }
        }

        public virtual void OnMove(EventArgs e)
        {
            if (Move != null)
            {
                Move(this, e);
            }
        }

        public virtual void OnMoved(EventArgs e)
        {
            if (Moved != null)
            {
                Moved(this, e);
            }
        }

        public virtual void OnLocationChanged(EventArgs e)
        {
            if (LocationChanged != null)
            {
                LocationChanged(this, e);
            }
        }

        public virtual void OnGotFocus(EventArgs e)
        {
            if (GotFocus != null)
            {
                GotFocus(this, e);
            }
        }

        public virtual void OnLostFocus(EventArgs e)
        {
            if (LostFocus != null)
            {
                LostFocus(this, e);
            }
        }

        public virtual void OnSizeChanged(EventArgs e)
        {
            if (SizeChanged != null)
            {
                SizeChanged(this, e);
            }
        }

        public virtual void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (MouseDoubleClick != null)
            {
                MouseDoubleClick(this, e);
            }
        }

        /// <summary>
        /// When false, PickGadget ignores this gadget and all its children, though they are still
        /// drawn.
        /// </summary>
        public virtual bool MouseEventsEnabled { get; set; }

        /// <summary>
        /// Allows the user to drop files on this gadget
        /// </summary>
        public virtual bool AllowDrop
        {
            get;
            set;
        }

        /// <summary>
        /// The background colour of the gadget
        /// </summary>
        public virtual Color BackColor
        {
            get;
            set;
        }

        /// <summary>
        /// Deprecated!
        /// </summary>
        public Rectangle Bounds
        {
            get;
            set;
        }

        volatile bool _focus;

        /// <summary>
        /// When set, will set this gadget to be in focus, and will take all
        /// keyboard input. Moves gadget to top of draw pile
        /// </summary>
        public virtual bool Focus
        {
            get
            {
                return _focus;
            }
            // Setting true moves the gadget to index 0 of its parent's Controls, so RenderGadget
            // draws it last and PickGadget tests it first. Top-level gadgets are not reordered,
            // and setting false leaves the order unchanged.
            set
            {
                _focus = value;
                if (_focus && Parent != null)
                {
                    Parent.Controls.Remove(this);
                    Parent.Controls.Insert(0, this);
                }
            }
        }

        Size _size;

        /// <summary>
        /// The size of this gadget.
        /// </summary>
        public Size Size
        {
            get
            {
                return _size;
            }
            // Runs only on a real change. The rectangle is rebuilt at Location with Padding added,
            // so Size 100x20 with padding 5 on each side gives a 110x30 ClientRectangle.
            // SizeChanged is then raised.
            set
            {
                if (_size.Width != value.Width || _size.Height != value.Height)
                {
                    _size = value;
                    _clientRectangle = new Rectangle(_location.X, _location.Y, value.Width + Padding.Left + Padding.Right, value.Height + Padding.Top + Padding.Bottom);
                    OnSizeChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Only the Size and ClientRectangle setters recompute this value, so a later Padding
        /// change shows up only after the next Size change.
        /// </summary>
        Rectangle _clientRectangle;

        /// <summary>
        /// The client rectangle of this gadget, relative to the parent, not the screen as a whole
        /// </summary>
        public Rectangle ClientRectangle
        {
            get
            {
                return _clientRectangle;
            }
            // Width and Height here include Padding, and Size receives them with the padding
            // removed. For example, 110x30 with padding 5 on each side gives Size 100x20.
            set
            {
                _clientRectangle = value;
                Size = new Size(value.Width - Padding.Left - Padding.Right, value.Height - Padding.Top - Padding.Bottom);
            }
        }

        Point _location;

        /// <summary>
        /// Sets or gets the top left corner of this gadget, relative to the parents 0,0
        /// </summary>
        public Point Location
        {
            get
            {
                return _location;
            }
            // Moves ClientRectangle with the gadget and raises LocationChanged on every set, even
            // when the value is unchanged.
            set
            {
                _clientRectangle.X = value.X;
                _clientRectangle.Y = value.Y;
                _location = value;
                OnLocationChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// This gadget's children. Children will move with their parent
        /// </summary>
        public List<MyGadget> Controls
        {
            // Children position themselves relative to this gadget. Index 0 is drawn last, on top,
            // and is picked first.
            get;
            set;
        }

        /// <summary>
        /// Is this gadget enabled, and will receive input?
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        Font _font;

        /// <summary>
        /// The font of text in this gadget
        /// </summary>
        public virtual Font Font
        {
            get
            {
                return _font;
            }
            set
            {
                _font = value;
            }
        }

        /// <summary>
        /// The name if this gadget
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The text of this gadget. Some gadgets use this to display
        /// (labels, buttons etc), others use it as an identifier to
        /// look up the gadget.
        /// </summary>
        public virtual string Text
        {
            get;
            set;
        }

        MyGadget _parent;

        /// <summary>
        /// The parent of this gadget. If set will remove this gadget from its
        /// current parent (if any) and add it to this new parent
        /// </summary>
        public MyGadget Parent
        {
            get
            {
                return _parent;
            }
            // Detaches from the old parent, or queues removal from the top-level list when there
            // was none, then appends to the new parent's Controls. Setting null leaves the gadget
            // in no list at all, so it becomes top-level again only through AddGadget.
            set
            {
                if (_parent != null)
                {
                    _parent.Controls.Remove(this);
                }
                else
                {
                    MyGui.RemoveGadget(this);
                }

                _parent = value;

                if (_parent != null)
                {
                    _parent.Controls.Add(this);
                }
            }
        }

        /// <summary>
        /// The foreground colour of the gadget (for buttons its the text colour, for lines its the line colour, etc)
        /// </summary>
        public Color Color
        {
            get;
            set;
        }

        /// <summary>
        /// The colour of the border of this gadget
        /// </summary>
        public Color BorderColor
        {
            get;
            set;
        }

        /// <summary>
        /// Enables/Disables the border of this gadget
        /// </summary>
        public bool BorderEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// If the border is enabled, this is the width it is
        /// </summary>
        public float BorderWidth
        {
            get;
            set;
        }

        /// <summary>
        /// _fadeTime holds the fade's start time in milliseconds, and at most one of the two flags
        /// is set.
        /// </summary>
        double _fadeTime;
        volatile bool _fadeIn;
        volatile bool _fadeOut;

        /// <summary>
        /// Controls the alpha of this gadget
        /// </summary>
        public float Alpha
        {
            // A 0 to 1 factor that OnPaint multiplies into every colour's alpha.
            get;
            set;
        }

        /// <summary>
        /// If this gadget fades in/out when shown/hidden
        /// </summary>
        public bool FadeEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// At which rate does it fade in
        /// </summary>
        public int FadeInTime
        {
            get;
            set;
        }

        /// <summary>
        /// At which rate does it fade out
        /// </summary>
        public int FadeOutTime
        {
            get;
            set;
        }

        /// <summary>
        /// Completely show/hide this gadget
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                }
            }
        }

        /// <summary>
        /// How long to wait before fading out
        /// </summary>
        public int FadeDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Can this gadget be dragged around?
        /// </summary>
        public bool Dragable
        {
            get;
            set;
        }

        public object DataSource
        {
            get;
            set;
        }

        public Padding Padding
        {
            get;
            set;
        }

        public virtual void Reset(IRenderer r)
        {
        }

        /// <summary>
        /// Makes the gadget visible at once so it gets painted, because the fade advances only
        /// during painting. Alpha then climbs from near 0.
        /// </summary>
        public void FadeIn()
        {
            _fadeIn = true;
            _fadeOut = false;
            _fadeTime = DateTime.Now.Ticks / (double) TimeSpan.TicksPerMillisecond;
            Visible = true;
        }

        /// <summary>
        /// Leaves Visible unchanged. Alpha holds until FadeDelay has passed and then falls to 0.
        /// </summary>
        public void FadeOut()
        {
            _fadeIn = false;
            _fadeOut = true;
            _fadeTime = DateTime.Now.Ticks / (double) TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// The base paint also advances any fade (UpdateFade). Alpha changes only while the gadget
        /// is painted, so a hidden gadget never fades.
        /// </summary>
        public virtual void OnPaint(IRenderer renderer)
        {
            renderer.Blending = BlendMode.Normal;
            renderer.Scaling = new SizeF(1, 1);
            renderer.Rotation = 0;

            // render background
            renderer.Alpha = BackColor.A/255.0f*this.Alpha;
            renderer.Color = BackColor;
            // The background fills the padded ClientRectangle, while the border below strokes the
            // unpadded Size.
            renderer.DrawFilledRectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height);

            if (BorderEnabled)
            {
                renderer.Alpha = BorderColor.A/255.0f*this.Alpha;
                renderer.Color = BorderColor;
                renderer.LineWidth = BorderWidth;
                renderer.DrawRectangle(new RectangleF(0,0, Size.Width, Size.Height));
                renderer.LineWidth = 1.0f;
            }

            UpdateFade();
        }

        /// <summary>
        /// Advances a fade in or out by the time since it started; every gadget's paint calls it.
        /// </summary>
        protected void UpdateFade()
        {
            // Alpha comes from the elapsed time. With FadeInTime 1000, after 250 ms Alpha is 0.25
            // and the fade stops at 1. With FadeDelay 1000 and FadeOutTime 1000, Alpha is 0.5 at
            // 1500 ms and reaches 0 at 2000 ms, which hides the gadget. A FadeOutTime of 0 hides
            // it as soon as the delay passes.
            if (_fadeIn)
            {
                double time = DateTime.Now.Ticks / (double) TimeSpan.TicksPerMillisecond - _fadeTime;
                Alpha = (float) Math.Min(1.0f, time/FadeInTime);
                if (Alpha > 0)
                {
                    Visible = true;
                    if (Alpha == 1)
                    {
                        _fadeIn = false;
                    }
                }
            }
            else if (_fadeOut)
            {
                double time = DateTime.Now.Ticks / (double) TimeSpan.TicksPerMillisecond - _fadeTime;
                time -= FadeDelay;
                if (time > 0)
                {
                    Alpha = (float) Math.Max(0.0f, 1 - ((float) time/FadeOutTime));
                    if (Alpha == 0)
                    {
                        _fadeOut = false;
                        Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Subclasses that skip base.OnPaint, such as MyLabel, use this to draw the background. The
        /// border is four filled strips outside the padded box rather than a stroke inside it, and
        /// the background fill is drawn last.
        /// </summary>
        public static void DrawGadgetBackground(MyGadget g, IRenderer renderer)
        {
            renderer.Blending = BlendMode.Normal;
            renderer.Scaling = new SizeF(1, 1);
            renderer.Rotation = 0;

            var newSize = new Size(g.Size.Width + g.Padding.Left + g.Padding.Right, g.Size.Height + g.Padding.Top + g.Padding.Bottom);

            if (g.BorderEnabled)
            {
                renderer.Alpha = g.BorderColor.A/255.0f*g.Alpha;
                renderer.Color = g.BorderColor;
                renderer.LineWidth = g.BorderWidth;
                
                renderer.DrawFilledRectangle(-g.BorderWidth, -g.BorderWidth, newSize.Width + g.BorderWidth*2 -1, g.BorderWidth);
                renderer.DrawFilledRectangle(-g.BorderWidth, newSize.Height, newSize.Width + g.BorderWidth*2 -1, g.BorderWidth);
                renderer.DrawFilledRectangle(-g.BorderWidth, -g.BorderWidth, g.BorderWidth, newSize.Height + g.BorderWidth*2);
                renderer.DrawFilledRectangle(newSize.Width, -g.BorderWidth, g.BorderWidth, newSize.Height + g.BorderWidth*2);

                renderer.LineWidth = 1.0f;
            }

            renderer.Alpha = g.BackColor.A/255.0f*g.Alpha;
            renderer.Color = g.BackColor;
            renderer.DrawFilledRectangle(0, 0, newSize.Width, newSize.Height);
        }
    }
}
