/*
 * Replays scripted user steps through an EditorSession (clicks, typing, menus, mouse events,
 * dialog answers and registered textures) against the skin inspector, the texture selector and the
 * editor window's preview. It then checks the resulting skin data and the calls each window drew.
 * Every test starts with a new skin from NewSkin, and most follow with Generate Default, so style
 * names and state counts are known. Values are read from skin.Skin for live edits and from
 * GetInstance for what was stored.
 */
using System.Collections.Generic;
using Squid.Editor;
using UnityEditor;
using Xunit;

namespace Squid.Tests
{
    /// <summary>
    /// The skin inspector's, the texture selector's and the skin preview's jobs, run as a user
    /// runs them from the example program.
    /// </summary>
    public class SkinJobsTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each Fact, so every test gets its own
        /// session.
        /// </summary>
        private readonly EditorSession e = new EditorSession();

        /// <summary>
        /// Looks up a style by name, then one of its control states, on the live skin rather than
        /// the stored GetInstance copy.
        /// </summary>
        private static Style State(SquidSkin skin, string name, ControlState state)
        {
            return skin.Skin.Styles[name].Styles[state];
        }

        /// <summary>
        /// Opens the texture foldout, whose state every style's inspector shares.
        /// </summary>
        private void OpenTexture(string label)
        {
            // The foldout is open exactly when the "u1" field is drawn; clicking while it is open
            // would close it, so the click happens only when the field is absent.
            if (!e.Drawn("Inspector").Exists(c => c.Label == "u1"))
            {
                e.Run("click Inspector \"" + label + "\"");
            }
        }

        [Fact]
        public void CreatesASkinAssetShownInItsInspector()
        {
            SquidSkin skin = e.NewSkin();

            // NewSkin leaves the new asset selected, which is why the inspector is a SkinEditor.
            Assert.StartsWith("Assets/New Squid.SquidSkin", AssetDatabase.GetAssetPath(skin));
            Assert.IsType<SkinEditor>(EditorHost.Inspector);
        }

        [Fact]
        public void GenerateDefaultAndSaveAreReadBack()
        {
            SquidSkin skin = e.NewSkin();
            e.Run("click Inspector \"Generate Default\"");

            // GetInstance reads what was saved, so this checks that Generate Default stored the
            // skin and did not only draw it.
            Skin stored = skin.GetInstance();
            Skin standard = GuiHost.GenerateStandardSkin();
            // The keys come back in this order, button then frame.
            Assert.Equal(new[] { "button", "frame" }, new List<string>(stored.Styles.Keys).ToArray());
            foreach (string name in standard.Styles.Keys)
            {
                foreach (ControlState state in standard.Styles[name].Styles.Keys)
                {
                    Assert.Equal(standard.Styles[name].Styles[state].Tint, stored.Styles[name].Styles[state].Tint);
                }
            }

            // The editor window reads the skin after the inspector: Save keeps the inspector's edits.
            e.Run("menu Squid/Editor", "click Inspector New");
            // Until Save, the new style exists only in the inspector's edits.
            Assert.False(skin.GetInstance().Styles.ContainsKey("new style"));
            e.Run("click Inspector Save");
            Assert.True(skin.GetInstance().Styles.ContainsKey("new style"));
        }

        [Fact]
        public void StylesAreAddedCopiedPastedAndDeleted()
        {
            SquidSkin skin = e.NewSkin();
            // The Clipboard: field supplies the name New gives the added style.
            e.Run("click Inspector \"Generate Default\"", "type Inspector Clipboard: mine", "click Inspector New");
            Assert.True(skin.Skin.Styles.ContainsKey("mine"));

            // Styles#1 is the first popup-styled button, the menu of the button style; copying
            // adds "button (Copy)" as separate Style objects with equal values.
            e.Run("click Inspector Styles#1", "choose \"Copy Style\"", "click Inspector Copy");
            Style copied = State(skin, "button (Copy)", ControlState.Hot);
            Assert.NotSame(State(skin, "button", ControlState.Hot), copied);
            Assert.Equal(State(skin, "button", ControlState.Hot).Tint, copied.Tint);

            // Paste Style overwrites frame's states with the copied button style, as the Hot tint
            // check shows.
            e.Run("click Inspector Styles#2", "choose \"Paste Style\"");
            Assert.Equal(State(skin, "button", ControlState.Hot).Tint, State(skin, "frame", ControlState.Hot).Tint);

            // With "button" open, its fifteen state rows come after it: the third is Pressed.
            e.Run("click Inspector button", "click Inspector Styles#4", "choose \"Copy State\"",
                "click Inspector Styles#17", "choose \"Paste State (to all)\"");
            // Paste to all puts the single copied Pressed state into every one of frame's states.
            foreach (Style style in skin.Skin.Styles["frame"].Styles.Values)
            {
                Assert.Equal(State(skin, "button", ControlState.Pressed).Tint, style.Tint);
            }

            // The answer is queued before Delete, which asks for confirmation; "no" keeps the
            // style.
            e.Run("answer no", "click Inspector Styles#17", "choose Delete");
            Assert.True(skin.Skin.Styles.ContainsKey("frame"));
            e.Run("answer yes", "click Inspector Styles#17", "choose Delete");
            Assert.False(skin.Skin.Styles.ContainsKey("frame"));
        }

        [Fact]
        public void SingleExpandOpensOneStyleAndOneStateThatClose()
        {
            e.NewSkin();
            // With Single expand on, opening button and then its Default state shows that state's
            // fields, such as Opacity.
            e.Run("click Inspector \"Generate Default\"", "click Inspector \"Single expand\"", "click Inspector button", "click Inspector Default");
            Assert.Contains(e.Drawn("Inspector"), c => c.Label == "Opacity");
            e.Run("click Inspector Default");
            Assert.DoesNotContain(e.Drawn("Inspector"), c => c.Label == "Opacity");
            // Closing the style also hides its state rows.
            e.Run("click Inspector button");
            Assert.DoesNotContain(e.Drawn("Inspector"), c => c.Label == "Default");
            // A second click undoes the first.
            e.Run("click Inspector \"Single expand\"");
        }

        [Fact]
        public void StateColourOpacityAndUVsAreEdited()
        {
            // No editor window is open: the texture rows find the renderer all the same.
            SquidSkin skin = e.NewSkin();
            // The tint is typed as four RGBA components, here opaque red.
            e.Run("click Inspector \"Generate Default\"", "click Inspector button", "click Inspector Default",
                "type Inspector Tint \"1 0 0 1\"", "type Inspector Opacity 0.5");
            OpenTexture("Texture (none)");
            e.Run("type Inspector u1 0.25", "type Inspector v2 0.75");

            Style style = State(skin, "button", ControlState.Default);
            Assert.Equal(ColorInt.RGBA(1, 0, 0, 1), style.Tint);
            Assert.Equal(0.5f, style.Opacity);
            Assert.Equal(0.25f, style.TextureUV.U1);
            Assert.Equal(0.75f, style.TextureUV.V2);
            // Opacity above 1 is stored as 1.
            e.Run("type Inspector Opacity 1.5");
            Assert.Equal(1f, style.Opacity);

            // The preview hands Unity the region with V counted from the bottom.
            e.Run("menu Squid/Editor", "event Inspector mousedown @button");
            // With U1 0.25, V2 0.75, U2 left at 1 and V1 at 0, the rect is x 0.25, y 1 − 0.75 =
            // 0.25, width 1 − 0.25 = 0.75, height 0.75 − 0 = 0.75.
            Assert.EndsWith("(x:0.25, y:0.25, width:0.75, height:0.75)", e.Drawn("SquidEditor").Find(c => c.Kind == "DrawTextureWithTexCoords").Value);
        }

        [Fact]
        public void TextureSelectorTurnsPixelsIntoUVsAndCancelRestores()
        {
            // Registers two textures with their pixel width and height.
            e.Run("texture \"Assets/UI/Resources/Skins/btn.png\" 256 128", "texture \"Assets/UI/Resources/Skins/knob.png\" 64 64");
            SquidSkin skin = e.NewSkin();
            e.Run("menu Squid/Editor", "click Inspector \"Generate Default\"", "click Inspector button", "click Inspector Default");
            OpenTexture("Texture (none)");
            e.Run("type Inspector Texture \"Assets/UI/Resources/Skins/btn.png\"");
            Style style = State(skin, "button", ControlState.Default);
            // The stored name is the path below the Resources folder with no extension.
            Assert.Equal("Skins/btn", style.Texture);
            Assert.Equal(256, ((UnityRenderer)GuiHost.Renderer).FindTexture(style.Texture).width);

            // The third popup-styled button is the texture row's, which opens the selector.
            e.Run("click Inspector Styles#3", "type TextureSelector px#1 64", "type TextureSelector px#4 64", "click TextureSelector OK");
            Assert.Equal(0.25f, style.TextureUV.U1);
            Assert.Equal(0.5f, style.TextureUV.V2);
            Assert.Equal("Skins/btn", style.Texture);

            // An edge is dragged where the mouse is in the texture area; a texture outside any
            // Resources folder is not taken, here or in the inspector.
            e.Run("texture \"Assets/UI/Other/far.png\" 32 32", "click Inspector Styles#3", "event TextureSelector mousedown 256 30",
                "event TextureSelector mousedrag 200 30", "event TextureSelector mouseup 200 30");
            // The press at x 256 falls on the right edge, so dragging to 200 sets U2 to 200/256.
            Assert.Equal(200f / 256, style.TextureUV.U2);
            e.Run("type TextureSelector ObjectField \"Assets/UI/Other/far.png\"", "type Inspector Texture \"Assets/UI/Other/far.png\"");
            Assert.Equal("Skins/btn", style.Texture);
            // The rejected texture is not shown either; the field still names btn.
            Assert.Equal("btn", e.Drawn("TextureSelector").Find(c => c.Kind == "ObjectField").Value);

            // Changing texture reuses the pixel fields with the new size: 32 of knob's width 64
            // gives U1 0.5.
            e.Run("type TextureSelector ObjectField \"Assets/UI/Resources/Skins/knob.png\"", "type TextureSelector px#1 32");
            Assert.Equal("Skins/knob", style.Texture);
            Assert.Equal(0.5f, style.TextureUV.U1);

            // Cancel restores the texture and UVs the style had when the selector opened, and
            // closes the window.
            e.Run("click TextureSelector Cancel");
            Assert.Equal(0.25f, style.TextureUV.U1);
            Assert.Equal(0.5f, style.TextureUV.V2);
            Assert.Equal("Skins/btn", style.Texture);
            Assert.DoesNotContain(EditorHost.Windows, w => w is TextureSelector);
        }

        [Fact]
        public void SkinPreviewDrawsTheSelectedStyleInEveryState()
        {
            // The editor window is open before the skin is made: the preview follows Generate Default.
            e.Run("select none", "menu Squid/Editor");
            SquidSkin skin = e.NewSkin();
            // Pressing the mouse on the frame row selects that style for the preview.
            e.Run("click Inspector \"Generate Default\"", "event Inspector mousedown @frame");

            List<GuiCall> drawn = e.Drawn("SquidEditor");
            List<string> expected = new List<string>();
            foreach (Style style in skin.Skin.Styles["frame"].Styles.Values)
            {
                // Each state should draw the white texture with its tint over the full UV rect.
                expected.Add("white " + TypeWrapper.FromArgb(style.Tint) + " (x:0, y:0, width:1, height:1)");
            }
            // All fifteen tints differ, so the ordered comparison below also checks that states
            // are drawn in key order.
            Assert.Equal(15, new HashSet<string>(expected).Count);
            Assert.Equal(expected, drawn.FindAll(c => c.Kind == "DrawTextureWithTexCoords").ConvertAll(c => c.Value));
            Assert.Equal(new List<ControlState>(skin.Skin.Styles["frame"].Styles.Keys).ConvertAll(s => s.ToString()),
                drawn.FindAll(c => c.Kind == "Label").ConvertAll(c => c.Label));
            // The first state's label sits at (4, 29) with a 100 by 100 rect.
            Assert.Equal(new UnityEngine.Rect(4, 29, 100, 100), drawn.Find(c => c.Kind == "Label").Rect);

            // A style added after Generate Default is previewed in all fifteen states as well.
            e.Run("type Inspector Clipboard: later", "click Inspector New", "event Inspector mousedown @later");
            Assert.Equal(15, e.Drawn("SquidEditor").FindAll(c => c.Kind == "DrawTextureWithTexCoords").Count);
        }
    }
}
