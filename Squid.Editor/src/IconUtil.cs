using UnityEngine;

namespace Squid.Editor
{
	internal static class IconUtil
	{
		#region Util Methods
		// Loads an image resource from the DLL
		internal static Texture2D LoadDllResource(string resourceName, int width, int height)
		{
			System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
			System.IO.Stream st = asm.GetManifestResourceStream("Squid.Editor.Resources." + resourceName + ".png");
			if (st == null)
			{
				Debug.LogError("Stream is null: " + resourceName);
			}
			// The size given here is replaced by the image's own size once LoadImage succeeds.
			// Without a stream the blank texture of the given size is returned.
			Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
			if (st != null)
			{
				tex.LoadImage(GetByteResource(st));
			}
			if (tex == null)
			{
				Debug.LogError("Missing Dll resource: " + resourceName);
			}
			return tex;
		}

		internal static byte[] GetByteResource(System.IO.Stream stream)
		{
			// Assumes a seekable stream whose Length fits in an int, read in a single call.
			byte[] buffer = new byte[stream.Length];
			stream.Read(buffer, 0, (int)stream.Length);
			stream.Close();
			return buffer;
		}
		#endregion
	}
}
