using System;
using System.Collections.Generic;
using System.Reflection;

namespace Squid
{
    /// <summary>
    /// What the controls share: the renderer, the current skin, time and mouse input.
    /// </summary>
    public static class GuiHost
    {
        public static ISquidRenderer Renderer;

        /// <summary>
        /// Milliseconds since the last frame.
        /// </summary>
        public static float TimeElapsed;

        private static readonly ButtonState[] Buttons = new ButtonState[3];

        public static Skin Skin { get; private set; }

        public static Point MousePosition { get; private set; }

        public static void SetSkin(Skin skin)
        {
            Skin = skin;
        }

        /// <summary>
        /// The current skin's Default-state style under the name, or null.
        /// </summary>
        public static Style GetStyle(string name)
        {
            return GetStyle(name, ControlState.Default);
        }

        internal static Style GetStyle(string name, ControlState state)
        {
            ControlStyle controlStyle;
            Style style;
            if (Skin == null || name == null || !Skin.Styles.TryGetValue(name, out controlStyle) || !controlStyle.Styles.TryGetValue(state, out style))
            {
                return null;
            }

            return style;
        }

        public static void SetMouse(int x, int y, int wheel)
        {
            MousePosition = new Point(x, y);
        }

        /// <summary>
        /// Moves the button on: up to down Pressed, down to down Hold, down to up Released, up to
        /// up None.
        /// </summary>
        public static void SetButton(int index, bool down)
        {
            bool wasDown = Buttons[index] == ButtonState.Pressed || Buttons[index] == ButtonState.Hold;
            if (down)
            {
                Buttons[index] = wasDown ? ButtonState.Hold : ButtonState.Pressed;
            }
            else
            {
                Buttons[index] = wasDown ? ButtonState.Released : ButtonState.None;
            }
        }

        public static ButtonState MouseButton(int index)
        {
            return Buttons[index];
        }

        /// <summary>
        /// A skin with a style for each control type the toolbox lists, named after the type in
        /// lower case. Each state has a tint of its own; containers are darker, with light text.
        /// </summary>
        public static Skin GenerateStandardSkin()
        {
            Reflector.RegisterAssemblies(new Assembly[] { typeof(Control).Assembly });
            Skin skin = new Skin();
            foreach (Type type in Reflector.GetTypes<Control>())
            {
                ToolboxAttribute toolbox = Reflector.GetAttribute<ToolboxAttribute>(type, true);
                if (type.IsAbstract || toolbox == null || !toolbox.Visible)
                {
                    continue;
                }

                bool container = typeof(IControlContainer).IsAssignableFrom(type);
                float light = container ? 0.35f : 0.7f;
                ControlStyle controlStyle = new ControlStyle();
                foreach (KeyValuePair<ControlState, Style> pair in controlStyle.Styles)
                {
                    double angle = (int)pair.Key * 2 * Math.PI / controlStyle.Styles.Count;
                    float r = light + 0.25f * (float)Math.Cos(angle);
                    float g = light + 0.25f * (float)Math.Cos(angle - 2 * Math.PI / 3);
                    float b = light + 0.25f * (float)Math.Cos(angle - 4 * Math.PI / 3);
                    pair.Value.Tint = ColorInt.RGBA(r, g, b, 1);
                    pair.Value.TextColor = container ? ColorInt.RGBA(1, 1, 1, 1) : ColorInt.RGBA(0, 0, 0, 1);
                    pair.Value.Opacity = 1;
                }

                skin.Styles[type.Name.ToLower()] = controlStyle;
            }

            return skin;
        }
    }
}
