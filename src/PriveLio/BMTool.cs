using UnityEngine;

namespace PriveLio {
	public static class BMTool {
		/// <summary>
		/// A texture of one colour, for GUI backgrounds.
		/// </summary>
		public static Texture2D CreateDummyTexture(int width, int height, Color color){
			Texture2D tex = new Texture2D(width, height);
			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
					tex.SetPixel(x, y, color);
			tex.Apply();
			return tex;
		}
	}
}
