/*
 * Tests of the runtime pieces the editor is built on, called directly without any editor window.
 * They cover docking in Update, hit picking, the static mouse-button state in GuiHost, XML round
 * trips of a control tree and a skin, the undo history, and colour packing. Each test builds its
 * own controls; only the button test touches static state.
 */
using System.Collections.Generic;
using Xunit;

namespace Squid.Tests
{
    /// <summary>
    /// The runtime's rules that the editor's jobs rest on: docking, picking, the mouse button,
    /// saving, undo and colours.
    /// </summary>
    public class RuntimeRulesTests
    {
        /// <summary>
        /// Sets dock, position, size and margin first and adds the control last, so the parent
        /// receives a fully configured child. Margin defaults to the all-zero value.
        /// </summary>
        private static T Add<T>(IControlContainer parent, T control, DockStyle dock, Point position, Point size, Margin margin = default(Margin)) where T : Control
        {
            control.Dock = dock;
            control.Position = position;
            control.Size = size;
            control.Margin = margin;
            parent.Controls.Add(control);
            return control;
        }

        private static void AssertRect(Control control, int x, int y, int width, int height)
        {
            Assert.Equal(new Point(x, y), control.Position);
            Assert.Equal(new Point(width, height), control.Size);
        }

        /// <summary>
        /// Margins are ordered left, top, right, bottom; docking goes in add order, each control
        /// taking from the area still left. Left takes x 1 and height 200 − 2 − 4 = 194, leaving x
        /// 54..300. Top then spans 246. Right sits at 300 − 2 − 30 = 268, leaving x 54..263, so
        /// bottom is 209 wide. Fill gets 55,21 and 207 by 153. Inner is laid out inside fill: 203
        /// by 149. A DockStyle.None control keeps its rect, margin ignored.
        /// </summary>
        [Fact]
        public void Update_DocksInControlsOrderWithinTheAreaLeftKeepingMargins()
        {
            Desktop desktop = new Desktop { Size = new Point(300, 200) };
            Point none = new Point(0, 0);
            Control left = Add(desktop, new Control(), DockStyle.Left, none, new Point(50, 0), new Margin(1, 2, 3, 4));
            Control top = Add(desktop, new Control(), DockStyle.Top, none, new Point(0, 20));
            Control right = Add(desktop, new Control(), DockStyle.Right, none, new Point(30, 0), new Margin(5, 1, 2, 3));
            Control bottom = Add(desktop, new Control(), DockStyle.Bottom, none, new Point(0, 25));
            Frame fill = Add(desktop, new Frame(), DockStyle.Fill, none, none, new Margin(1));
            Control inner = Add(fill, new Control(), DockStyle.Fill, none, none, new Margin(2));
            Control free = Add(desktop, new Control(), DockStyle.None, new Point(10, 12), new Point(7, 8), new Margin(4));

            desktop.Update();

            AssertRect(left, 1, 2, 50, 194);
            AssertRect(top, 54, 0, 246, 20);
            AssertRect(right, 268, 21, 30, 176);
            AssertRect(bottom, 54, 175, 209, 25);
            AssertRect(fill, 55, 21, 207, 153);
            AssertRect(inner, 2, 2, 203, 149);
            AssertRect(free, 10, 12, 7, 8);
        }

        [Fact]
        public void PickControl_VisibleGivesTopmostAcceptGivesContainer()
        {
            Desktop desktop = new Desktop { Size = new Point(300, 200) };
            Frame frame = Add(desktop, new Frame(), DockStyle.None, new Point(10, 10), new Point(100, 100));
            // Positions are relative to the parent, so this button covers desktop (20..40,
            // 20..40).
            Button inFrame = Add(frame, new Button(), DockStyle.None, new Point(10, 10), new Point(20, 20));
            Add(desktop, new Button(), DockStyle.None, new Point(150, 10), new Point(50, 50));
            Button over = Add(desktop, new Button(), DockStyle.None, new Point(170, 30), new Point(50, 50));

            Assert.Same(inFrame, desktop.PickControl(25, 25, Desktop.PickMode.Visible));
            Assert.Same(frame, desktop.PickControl(15, 15, Desktop.PickMode.Visible));
            // At (180,40) both right-hand buttons overlap; the one added later is on top and wins.
            Assert.Same(over, desktop.PickControl(180, 40, Desktop.PickMode.Visible));
            Assert.Same(desktop, desktop.PickControl(250, 150, Desktop.PickMode.Visible));
            // x 300 equals the desktop width, so the right edge is not inside; negative x is
            // outside too.
            Assert.Null(desktop.PickControl(300, 50, Desktop.PickMode.Visible));
            Assert.Null(desktop.PickControl(-1, 50, Desktop.PickMode.Visible));

            // Accept mode skips the buttons and returns the innermost container under the point.
            Assert.Same(frame, desktop.PickControl(25, 25, Desktop.PickMode.Accept));
            Assert.Same(desktop, desktop.PickControl(180, 40, Desktop.PickMode.Accept));
        }

        [Fact]
        public void SetButton_MovesTheStateThroughPressedHoldReleasedNone()
        {
            // The button state is static and shared. Two up-calls settle any earlier state to
            // None, as the Released-then-None steps below show.
            GuiHost.SetButton(0, false);
            GuiHost.SetButton(0, false);
            Assert.Equal(ButtonState.None, GuiHost.MouseButton(0));

            // Down after up gives Pressed, down again Hold, up after down Released, and a second
            // up None.
            bool[] downs = { true, true, true, false, true, false, false };
            ButtonState[] expected =
            {
                ButtonState.Pressed, ButtonState.Hold, ButtonState.Hold, ButtonState.Released,
                ButtonState.Pressed, ButtonState.Released, ButtonState.None
            };
            for (int i = 0; i < downs.Length; i++)
            {
                GuiHost.SetButton(0, downs[i]);
                Assert.Equal(expected[i], GuiHost.MouseButton(0));
            }
        }

        [Fact]
        public void XmlSerializer_RoundTripsAControlTreeAndASkin()
        {
            Desktop desktop = new Desktop { Size = new Point(300, 200) };
            Frame frame = Add(desktop, new Frame { Name = "frame" }, DockStyle.Left, new Point(3, 4), new Point(100, 90));
            Add(frame, new Button { Text = "OK", Style = "button" }, DockStyle.Top, new Point(5, 6), new Point(70, 20), new Margin(1, 2, 3, 4));
            Add(desktop, new Button { Text = "Cancel" }, DockStyle.None, new Point(120, 10), new Point(60, 20));
            Squid.Xml.XmlSerializer serializer = new Squid.Xml.XmlSerializer();

            // The round trip rebuilds the tree with each child's Parent set and keeps child order,
            // dock, margin, position and text.
            Desktop loaded = serializer.Deserialize<Desktop>(serializer.Serialize(desktop));

            Assert.Equal(2, loaded.Controls.Count);
            Frame loadedFrame = Assert.IsType<Frame>(loaded.Controls[0]);
            Assert.Same(loaded, loadedFrame.Parent);
            Assert.Equal("frame", loadedFrame.Name);
            Assert.Equal(DockStyle.Left, loadedFrame.Dock);
            Assert.Equal(new Point(3, 4), loadedFrame.Position);
            Button ok = Assert.IsType<Button>(Assert.Single(loadedFrame.Controls));
            Assert.Same(loadedFrame, ok.Parent);
            Assert.Equal("OK", ok.Text);
            Assert.Equal("button", ok.Style);
            Assert.Equal(DockStyle.Top, ok.Dock);
            Assert.Equal(new Margin(1, 2, 3, 4), ok.Margin);
            Assert.Equal(new Point(5, 6), ok.Position);
            Button cancel = Assert.IsType<Button>(loaded.Controls[1]);
            Assert.Same(loaded, cancel.Parent);
            Assert.Equal("Cancel", cancel.Text);
            Assert.Equal(new Point(120, 10), cancel.Position);

            Skin skin = GuiHost.GenerateStandardSkin();
            // One state style is changed away from the generated defaults, so the round trip is
            // checked on non-default texture, UV and opacity values too.
            Style changed = skin.Styles["button"].Styles[ControlState.Hot];
            changed.Texture = "button_hot.png";
            changed.TextureUV = new UVCoords { U1 = 0.25f, V1 = 0.1f, U2 = 0.75f, V2 = 0.9f };
            changed.Opacity = 0.375f;

            Skin loadedSkin = serializer.Deserialize<Skin>(serializer.Serialize(skin));

            Assert.Equal(skin.Styles.Keys, loadedSkin.Styles.Keys);
            foreach (KeyValuePair<string, ControlStyle> pair in skin.Styles)
            {
                Dictionary<ControlState, Style> states = loadedSkin.Styles[pair.Key].Styles;
                Assert.Equal(pair.Value.Styles.Keys, states.Keys);
                foreach (KeyValuePair<ControlState, Style> state in pair.Value.Styles)
                {
                    Style style = states[state.Key];
                    Assert.Equal(state.Value.Texture, style.Texture);
                    Assert.Equal(state.Value.TextureUV, style.TextureUV);
                    Assert.Equal(state.Value.Tint, style.Tint);
                    Assert.Equal(state.Value.TextColor, style.TextColor);
                    Assert.Equal(state.Value.Opacity, style.Opacity);
                }
            }
        }

        [Fact]
        public void UndoRedo_AddAfterUndoDropsTheRedoTailAndEndsDoNothing()
        {
            Control control = new Control();
            UndoRedo undo = new UndoRedo();
            int changes = 0;
            undo.OnChanged += (sender, e) => changes++;
            // The change item is created before the position changes, and UpdateValue afterwards
            // records the new value.
            void Move(int to, string name)
            {
                ProtocolPropertyChangeMulti item = new ProtocolPropertyChangeMulti(new List<Control> { control }, "Position");
                control.Position = new Point(to, to);
                item.UpdateValue();
                undo.Add(item, name);
            }

            Move(1, "Move 1");
            Move(2, "Move 2");
            undo.Undo();
            Assert.Equal(new Point(1, 1), control.Position);
            // Adding after an undo discards the redo tail, so "Move 2" is gone.
            Move(3, "Move 3");

            Assert.Equal(2, undo.Length);
            Assert.Equal(2, undo.Pointer);
            Assert.False(undo.CanRedo);
            Assert.Equal(new[] { "Start", "Move 1", "Move 3" }, new[] { undo.GetName(0), undo.GetName(1), undo.GetName(2) });
            changes = 0;
            // The counter is reset here, so it counts only the calls that follow. Redo at the end
            // of the history changes nothing and the pointer stays 2.
            undo.Redo();
            Assert.Equal(new Point(3, 3), control.Position);
            Assert.Equal(2, undo.Pointer);

            undo.Undo();
            Assert.Equal(new Point(1, 1), control.Position);
            undo.Undo();
            // The second undo reaches the start and restores the original (0,0); the third,
            // already at the start, does nothing.
            undo.Undo();
            Assert.Equal(new Point(0, 0), control.Position);
            Assert.Equal(0, undo.Pointer);
            // Only the two undos that moved the pointer raised OnChanged.
            Assert.Equal(2, changes);
        }

        [Fact]
        public void ColorInt_PacksRedHighAndRoundTripsThroughChannels()
        {
            // Each channel is scaled to 0..255 and rounded to nearest: 0.5 gives 128 (0x80), 0.25
            // gives 64 (0x40), 0.1 gives 26 (0x1A). Red goes in the high byte and alpha in the low
            // one.
            int color = ColorInt.RGBA(1f, 0.5f, 0.25f, 0.1f);
            Assert.Equal(unchecked((int)0xFF80401A), color);

            int r, g, b, a;
            ColorInt.FromRGBA(color, out r, out g, out b, out a);

            Assert.Equal(new[] { 255, 128, 64, 26 }, new[] { r, g, b, a });
            // Dividing the channel bytes by 255 and packing again gives the same integer.
            Assert.Equal(color, ColorInt.RGBA(r / 255f, g / 255f, b / 255f, a / 255f));
        }
    }
}
