// Stand-in for Unity's Texture, Texture2D and Shader (the engine is not available here; nothing is drawn).
namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width; this.height = height;
			pixels = new Color[width * height];
		}

		// coordinates wrap around (Unity's default wrap mode, Repeat)
		int Index(int x, int y) => ((y % height + height) % height) * width + (x % width + width) % width;
		public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
		public void Apply() { }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}
}
