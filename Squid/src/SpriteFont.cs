/*
 * Unity asset type storing one texture plus a serializable array of nested glyph records with
 * rectangles, width and index.
 */
using System;
using UnityEngine;

namespace Squid
{
    public class SpriteFont : ScriptableObject
    {
        [Serializable]
        public class Glyph
        {
			public Rect uv;
			public Rect vert;
			public float width;
			public int index;
        }
		
		public Glyph[] glyphs;
		public Texture2D sprite_texture;
    }
}
