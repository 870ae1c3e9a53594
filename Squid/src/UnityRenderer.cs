using UnityEngine;

namespace Squid
{
    /// <summary>
    /// Draws through UnityEngine.GUI, in the coordinates of the GUI pass (the editor window's
    /// while SpriteBatch.EditorMode is set).
    /// </summary>
    public class UnityRenderer : ISquidRenderer
    {
        /// <summary>
        /// The texture loaded from Resources under the name; null for an empty or unknown name.
        /// </summary>
        public Texture2D FindTexture(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            return Resources.Load(name) as Texture2D;
        }

        public void DrawTexture(string texture, int x, int y, int width, int height, UVCoords uv, int color)
        {
            Texture2D found = FindTexture(texture);
            if (found == null)
            {
                found = Texture2D.whiteTexture;
            }

            Color old = GUI.color;
            GUI.color = ToColor(color);
            // The style's V counts from the top of the texture, Unity's from the bottom.
            GUI.DrawTextureWithTexCoords(new Rect(x, y, width, height), found, new Rect(uv.U1, 1 - uv.V2, uv.U2 - uv.U1, uv.V2 - uv.V1));
            GUI.color = old;
        }

        public void DrawText(string text, int x, int y, int width, int height, int color)
        {
            Color old = GUI.color;
            GUI.color = ToColor(color);
            GUI.Label(new Rect(x, y, width, height), text);
            GUI.color = old;
        }

        private static Color ToColor(int color)
        {
            int r, g, b, a;
            ColorInt.FromRGBA(color, out r, out g, out b, out a);
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }
    }
}
