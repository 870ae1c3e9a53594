namespace Squid
{
    /// <summary>
    /// The root container: lays out, updates, draws and picks every control under it.
    /// </summary>
    public class Desktop : Control, IControlContainer
    {
        /// <summary>
        /// What PickControl looks for.
        /// </summary>
        public enum PickMode
        {
            /// <summary>
            /// The topmost control, elements included.
            /// </summary>
            Visible,

            /// <summary>
            /// The topmost control that can take children.
            /// </summary>
            Accept
        }

        /// <summary>
        /// In design mode controls stay in the Default state.
        /// </summary>
        public bool DesignMode;

        private ControlCollection controls;

        public ControlCollection Controls
        {
            get { return controls ?? (controls = new ControlCollection(this)); }
        }

        /// <summary>
        /// Lays out every control, then per control, parents before children: Update, State,
        /// LateUpdate; then lays them out again, so that docking wins over a size set in Update.
        /// </summary>
        public new void Update()
        {
            Arrange(true);
            Control hot = null;
            if (!DesignMode)
            {
                hot = PickControl(GuiHost.MousePosition.x, GuiHost.MousePosition.y, PickMode.Visible);
            }

            ButtonState button = GuiHost.MouseButton(0);
            bool down = button == ButtonState.Pressed || button == ButtonState.Hold;
            foreach (Control c in Children(true))
            {
                c.Step(hot, down);
            }

            Arrange(true);
        }

        /// <summary>
        /// Draws every control, parents before children, through GuiHost.Renderer.
        /// </summary>
        public void Draw()
        {
            DrawTree();
        }

        /// <summary>
        /// The topmost control under the screen point as the mode asks, the desktop where there
        /// is none, or null outside the desktop.
        /// </summary>
        public Control PickControl(int x, int y, PickMode mode)
        {
            if (!Contains(x, y))
            {
                return null;
            }

            return FindAt(x, y, mode == PickMode.Visible) ?? this;
        }
    }
}
