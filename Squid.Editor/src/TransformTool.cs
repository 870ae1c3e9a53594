using System;
using System.Collections.Generic;

namespace Squid.Editor
{
    /// <summary>
    /// Frames the selected controls on the desktop. Its handles are its elements: dragging one
    /// moves or resizes every selected control by the mouse's travel since the press, and the
    /// release reports the whole gesture as one undo item through OnProtocol.
    /// </summary>
    [Hidden]
    public class TransformTool : Control
    {
        /// <summary>
        /// Edge flags of a handle, kept in its Tag: which sides of the controls it drags.
        /// </summary>
        private const int EdgeLeft = 1, EdgeTop = 2, EdgeRight = 4, EdgeBottom = 8, EdgeAll = 16;
        private const int HandleSize = 8;
        private const int StripSize = 4;
        private static readonly int FrameColor = ColorInt.RGBA(1f, 0.5f, 0f, 1f);

        public Control MoveHandle;
        public Control TopLeft, TopRight, BottomLeft, BottomRight;
        public Control Left, Top, Right, Bottom;
        public SizerStrips Sizer;

        /// <summary>
        /// Raised once when a drag that changed the selection ends.
        /// </summary>
        public event ProtocolUpdateHandler OnProtocol;

        private bool dragging;
        private Point pressPosition;
        private List<Control> targets = new List<Control>();
        private List<Point> startPositions = new List<Point>();
        private List<Point> startSizes = new List<Point>();
        private ProtocolPropertyChangeMulti positionChange;
        private ProtocolPropertyChangeMulti sizeChange;

        /// <summary>
        /// The strips along the four edges of the frame, which resize on one axis.
        /// </summary>
        public class SizerStrips
        {
            public Control Left, Top, Right, Bottom;
        }

        /// <summary>
        /// Undoes and redoes the positions and sizes of one gesture together.
        /// </summary>
        private class GestureProtocol : ProtocolItem
        {
            private ProtocolPropertyChangeMulti positions;
            private ProtocolPropertyChangeMulti sizes;

            public GestureProtocol(ProtocolPropertyChangeMulti positions, ProtocolPropertyChangeMulti sizes)
            {
                this.positions = positions;
                this.sizes = sizes;
            }

            public override void Undo()
            {
                positions.Undo();
                sizes.Undo();
            }

            public override void Redo()
            {
                positions.Redo();
                sizes.Redo();
            }
        }

        public TransformTool()
        {
            // Added bottom first: the move area lies under the strips, the strips under the
            // edge handles and those under the corners, so a corner wins where they overlap.
            MoveHandle = AddHandle(EdgeAll);
            Sizer = new SizerStrips();
            Sizer.Left = AddHandle(EdgeLeft);
            Sizer.Top = AddHandle(EdgeTop);
            Sizer.Right = AddHandle(EdgeRight);
            Sizer.Bottom = AddHandle(EdgeBottom);
            Left = AddHandle(EdgeLeft);
            Top = AddHandle(EdgeTop);
            Right = AddHandle(EdgeRight);
            Bottom = AddHandle(EdgeBottom);
            TopLeft = AddHandle(EdgeLeft | EdgeTop);
            TopRight = AddHandle(EdgeRight | EdgeTop);
            BottomLeft = AddHandle(EdgeLeft | EdgeBottom);
            BottomRight = AddHandle(EdgeRight | EdgeBottom);
        }

        private Control AddHandle(int edges)
        {
            Control handle = new Control();
            handle.Tag = edges;
            handle.MouseDown += HandleMouseDown;
            handle.MouseDrag += HandleMouseDrag;
            handle.MouseUp += HandleMouseUp;
            AddElement(handle);
            return handle;
        }

        /// <summary>
        /// Fits the frame around the screen bounds of the selection and places the handles on it.
        /// With nothing selected the frame and its handles shrink to nothing, so that they are
        /// neither drawn nor picked.
        /// </summary>
        public void UpdateSelection()
        {
            if (SquidEditor.Selection.Count == 0)
            {
                Size = new Point(0, 0);
                foreach (Control handle in GetElements())
                {
                    Place(handle, 0, 0, 0, 0);
                }
                return;
            }

            Point min = new Point(int.MaxValue, int.MaxValue);
            Point max = new Point(int.MinValue, int.MinValue);
            foreach (Control c in SquidEditor.Selection)
            {
                min = new Point(Math.Min(min.x, c.Location.x), Math.Min(min.y, c.Location.y));
                max = new Point(Math.Max(max.x, c.Location.x + c.Size.x), Math.Max(max.y, c.Location.y + c.Size.y));
            }

            Position = Parent != null ? min - Parent.Location : min;
            Size = max - min;

            int w = Size.x, h = Size.y, half = HandleSize / 2;
            Place(MoveHandle, 0, 0, w, h);
            Place(Sizer.Left, -StripSize / 2, 0, StripSize, h);
            Place(Sizer.Top, 0, -StripSize / 2, w, StripSize);
            Place(Sizer.Right, w - StripSize / 2, 0, StripSize, h);
            Place(Sizer.Bottom, 0, h - StripSize / 2, w, StripSize);
            Place(Left, -half, h / 2 - half, HandleSize, HandleSize);
            Place(Top, w / 2 - half, -half, HandleSize, HandleSize);
            Place(Right, w - half, h / 2 - half, HandleSize, HandleSize);
            Place(Bottom, w / 2 - half, h - half, HandleSize, HandleSize);
            Place(TopLeft, -half, -half, HandleSize, HandleSize);
            Place(TopRight, w - half, -half, HandleSize, HandleSize);
            Place(BottomLeft, -half, h - half, HandleSize, HandleSize);
            Place(BottomRight, w - half, h - half, HandleSize, HandleSize);
        }

        private static void Place(Control handle, int x, int y, int width, int height)
        {
            handle.Position = new Point(x, y);
            handle.Size = new Point(width, height);
        }

        /// <summary>
        /// Keeps the frame on the selection as it changes, by undo or the inspector too.
        /// </summary>
        protected override void Update()
        {
            UpdateSelection();
        }

        protected override void DrawControl()
        {
            if (Size.x == 0 && Size.y == 0)
            {
                return;
            }
            SelectionRect.DrawOutline(Location, Size, FrameColor);
            foreach (Control handle in new Control[] { Left, Top, Right, Bottom, TopLeft, TopRight, BottomLeft, BottomRight })
            {
                SelectionRect.DrawOutline(handle.Location, handle.Size, FrameColor);
            }
        }

        private void HandleMouseDown(object sender, EventArgs e)
        {
            // The values at the press are what every later pass of the gesture works from.
            dragging = true;
            pressPosition = GuiHost.MousePosition;
            targets = new List<Control>(SquidEditor.Selection);
            startPositions.Clear();
            startSizes.Clear();
            foreach (Control c in targets)
            {
                startPositions.Add(c.Position);
                startSizes.Add(c.Size);
            }
            positionChange = new ProtocolPropertyChangeMulti(targets, "Position");
            sizeChange = new ProtocolPropertyChangeMulti(targets, "Size");
        }

        private void HandleMouseDrag(object sender, EventArgs e)
        {
            if (!dragging)
            {
                return;
            }

            int edges = (int)((Control)sender).Tag;
            Point delta = GuiHost.MousePosition - pressPosition;

            for (int i = 0; i < targets.Count; i++)
            {
                Point position = startPositions[i];
                Point size = startSizes[i];

                if ((edges & EdgeAll) != 0)
                {
                    position += delta;
                }
                if ((edges & EdgeRight) != 0)
                {
                    size.x = Math.Max(1, size.x + delta.x);
                }
                if ((edges & EdgeBottom) != 0)
                {
                    size.y = Math.Max(1, size.y + delta.y);
                }
                if ((edges & EdgeLeft) != 0)
                {
                    size.x = Math.Max(1, startSizes[i].x - delta.x);
                    position.x += startSizes[i].x - size.x;
                }
                if ((edges & EdgeTop) != 0)
                {
                    size.y = Math.Max(1, startSizes[i].y - delta.y);
                    position.y += startSizes[i].y - size.y;
                }

                targets[i].Position = position;
                targets[i].Size = size;
            }

            UpdateSelection();
        }

        private void HandleMouseUp(object sender, EventArgs e)
        {
            if (!dragging)
            {
                return;
            }

            HandleMouseDrag(sender, e);
            dragging = false;

            bool changed = false;
            for (int i = 0; i < targets.Count; i++)
            {
                changed |= targets[i].Position != startPositions[i] || targets[i].Size != startSizes[i];
            }

            if (changed && OnProtocol != null)
            {
                positionChange.UpdateValue();
                sizeChange.UpdateValue();
                string name = (int)((Control)sender).Tag == EdgeAll ? "Move controls" : "Resize controls";
                OnProtocol(new GestureProtocol(positionChange, sizeChange), name);
            }
        }
    }
}
