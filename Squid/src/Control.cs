using System;
using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// The base of every control: a rectangle placed relative to its parent, drawn with a style
    /// of the current skin. Elements are inner parts owned by a control but not among any
    /// container's Controls; they are laid out, updated, drawn and picked with their owner.
    /// </summary>
    public class Control
    {
        /// <summary>
        /// Set by ControlCollection, which keeps it in step with the container's Controls.
        /// </summary>
        internal Control parent;

        private readonly List<Control> elements = new List<Control>();

        public Control()
        {
            Initialize();
        }

        public event EventHandler MouseDown;
        public event EventHandler MouseDrag;
        public event EventHandler MouseUp;

        public string Name { get; set; }

        /// <summary>
        /// Relative to the parent.
        /// </summary>
        public Point Position { get; set; }

        public Point Size { get; set; }

        /// <summary>
        /// The screen position: the parent's Location plus Position.
        /// </summary>
        public Point Location
        {
            get { return parent == null ? Position : parent.Location + Position; }
        }

        /// <summary>
        /// The name of the skin's ControlStyle this control is drawn with.
        /// </summary>
        [Style]
        public string Style { get; set; }

        public DockStyle Dock { get; set; }

        public Margin Margin { get; set; }

        /// <summary>
        /// Setting it moves the control from the old parent's Controls to the end of the new
        /// one's; null detaches it.
        /// </summary>
        [Hidden]
        public Control Parent
        {
            get { return parent; }
            set
            {
                if (parent == value)
                {
                    return;
                }

                IControlContainer old = parent as IControlContainer;
                if (old != null)
                {
                    old.Controls.Remove(this);
                }

                parent = null;
                IControlContainer container = value as IControlContainer;
                if (container != null)
                {
                    container.Controls.Add(this);
                }
                else
                {
                    parent = value;
                }
            }
        }

        [Hidden]
        public object Tag { get; set; }

        [Hidden]
        public object UserData { get; set; }

        /// <summary>
        /// Set by the desktop each frame, before LateUpdate.
        /// </summary>
        public ControlState State { get; protected set; }

        public bool IsElement { get; private set; }

        public List<Control> GetElements()
        {
            return new List<Control>(elements);
        }

        /// <summary>
        /// Makes the control an element of this one: its Parent is this, but it is in no
        /// Controls.
        /// </summary>
        protected void AddElement(Control element)
        {
            element.Parent = null;
            element.parent = this;
            element.IsElement = true;
            elements.Add(element);
        }

        /// <summary>
        /// Whether the control is this one's parent, at any depth.
        /// </summary>
        public bool IsChildOf(Control control)
        {
            for (Control p = parent; p != null; p = p.parent)
            {
                if (p == control)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Whether the screen rectangle overlaps the rectangle from p1 to p2.
        /// </summary>
        public bool InRect(Point p1, Point p2)
        {
            Point location = Location;
            return location.x <= p2.x && p1.x < location.x + Size.x && location.y <= p2.y && p1.y < location.y + Size.y;
        }

        /// <summary>
        /// Moves the control to the end of its parent's Controls: drawn last, picked first.
        /// </summary>
        public void BringToFront()
        {
            IControlContainer container = parent as IControlContainer;
            if (container != null && container.Controls.Remove(this))
            {
                container.Controls.Add(this);
            }
        }

        /// <summary>
        /// The topmost child or element, at any depth, under the screen point, else null.
        /// </summary>
        public Control GetControlAt(int x, int y)
        {
            return FindAt(x, y, true);
        }

        /// <summary>
        /// Raises the mouse events for GuiHost's left button.
        /// </summary>
        public void DoEvents()
        {
            EventHandler handler = null;
            switch (GuiHost.MouseButton(0))
            {
                case ButtonState.Pressed:
                    handler = MouseDown;
                    break;
                case ButtonState.Hold:
                    handler = MouseDrag;
                    break;
                case ButtonState.Released:
                    handler = MouseUp;
                    break;
            }

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called once, from the constructor.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Called each frame after the control is laid out, before its State is set.
        /// </summary>
        protected virtual void Update()
        {
        }

        /// <summary>
        /// Called each frame after the control's State is set.
        /// </summary>
        protected virtual void LateUpdate()
        {
        }

        /// <summary>
        /// Draws this control alone with the skin's style for Style and State; nothing when the
        /// skin lacks it.
        /// </summary>
        protected virtual void DrawControl()
        {
            Style style = GuiHost.GetStyle(Style, State);
            if (style == null || GuiHost.Renderer == null)
            {
                return;
            }

            Point location = Location;
            GuiHost.Renderer.DrawTexture(style.Texture, location.x, location.y, Size.x, Size.y, style.TextureUV, ColorInt.Fade(style.Tint, style.Opacity));
        }

        internal bool Contains(int x, int y)
        {
            Point location = Location;
            return x >= location.x && x < location.x + Size.x && y >= location.y && y < location.y + Size.y;
        }

        /// <summary>
        /// Walks the children (and, when visible, the elements) from top to bottom, each one's
        /// children before itself. Visible gives any control under the point, otherwise only a
        /// container.
        /// </summary>
        internal Control FindAt(int x, int y, bool visible)
        {
            List<Control> children = Children(visible);
            for (int i = children.Count - 1; i >= 0; i--)
            {
                Control found = children[i].FindAt(x, y, visible);
                if (found != null)
                {
                    return found;
                }

                if (children[i].Contains(x, y) && (visible || children[i] is IControlContainer))
                {
                    return children[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Docks the children in Controls order inside the area left by the ones before; with
        /// deep, their children too.
        /// </summary>
        internal void Arrange(bool deep)
        {
            IControlContainer container = this as IControlContainer;
            if (container != null)
            {
                int left = 0, top = 0, right = Size.x, bottom = Size.y;
                foreach (Control c in container.Controls)
                {
                    Margin m = c.Margin;
                    switch (c.Dock)
                    {
                        case DockStyle.Fill:
                            c.Position = new Point(left + m.Left, top + m.Top);
                            c.Size = new Point(right - left - m.Left - m.Right, bottom - top - m.Top - m.Bottom);
                            break;
                        case DockStyle.Left:
                            c.Position = new Point(left + m.Left, top + m.Top);
                            c.Size = new Point(c.Size.x, bottom - top - m.Top - m.Bottom);
                            left += m.Left + c.Size.x + m.Right;
                            break;
                        case DockStyle.Top:
                            c.Position = new Point(left + m.Left, top + m.Top);
                            c.Size = new Point(right - left - m.Left - m.Right, c.Size.y);
                            top += m.Top + c.Size.y + m.Bottom;
                            break;
                        case DockStyle.Right:
                            c.Position = new Point(right - m.Right - c.Size.x, top + m.Top);
                            c.Size = new Point(c.Size.x, bottom - top - m.Top - m.Bottom);
                            right -= m.Left + c.Size.x + m.Right;
                            break;
                        case DockStyle.Bottom:
                            c.Position = new Point(left + m.Left, bottom - m.Bottom - c.Size.y);
                            c.Size = new Point(right - left - m.Left - m.Right, c.Size.y);
                            bottom -= m.Top + c.Size.y + m.Bottom;
                            break;
                    }
                }
            }

            if (deep)
            {
                foreach (Control c in Children(true))
                {
                    c.Arrange(true);
                }
            }
        }

        /// <summary>
        /// One frame for this control (already laid out) and then its children: Update, State
        /// (Hot or Pressed for the hot control, else Default), LateUpdate.
        /// </summary>
        internal void Step(Control hot, bool down)
        {
            Update();
            State = this != hot ? ControlState.Default : down ? ControlState.Pressed : ControlState.Hot;
            LateUpdate();
            Arrange(false);
            foreach (Control c in Children(true))
            {
                c.Step(hot, down);
            }
        }

        /// <summary>
        /// Draws this control, then its children, then its elements.
        /// </summary>
        internal void DrawTree()
        {
            DrawControl();
            foreach (Control c in Children(true))
            {
                c.DrawTree();
            }
        }

        /// <summary>
        /// Controls then (when asked) elements, in drawing order, as a copy.
        /// </summary>
        internal List<Control> Children(bool withElements)
        {
            List<Control> list = new List<Control>();
            IControlContainer container = this as IControlContainer;
            if (container != null)
            {
                list.AddRange(container.Controls);
            }

            if (withElements)
            {
                list.AddRange(elements);
            }

            return list;
        }
    }
}
