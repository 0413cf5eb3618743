// Stand-in for the game engine's Texture2D: a pixel grid kept in memory, which SetPixels
// works on. LoadImage reads a PNG's or JPEG's size from its header and gives a blank (transparent)
// image of that size: no image is decoded here (placeholder art).
using System;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		int m_width;
		int m_height;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// The format and mipChain arguments are ignored.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			resize(width, height);
		}

		public override int width { get { return m_width; } set { } }
		public override int height { get { return m_height; } set { } }

		void resize(int width, int height)
		{
			m_width = Math.Max(0, width);
			m_height = Math.Max(0, height);
			m_pixels = new Color[m_width * m_height];
		}

		public void SetPixels(Color[] colors)
		{
			// An array longer than width*height is rejected too, while the engine, as its message
			// says, only needs at least that many.
			if (colors == null || colors.Length != m_pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_pixels, m_pixels.Length);
		}

		public void Apply() { }

		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!read_png_size(data, out w, out h) && !read_jpeg_size(data, out w, out h)) return false;
			resize(w, h);
			return true;
		}

		static bool read_png_size(byte[] data, out int width, out int height)
		{
			width = height = 0;
			byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < signature.Length; i++) if (data[i] != signature[i]) return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return width > 0 && height > 0;
		}

		static bool read_jpeg_size(byte[] data, out int width, out int height)
		{
			width = height = 0;
			if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < data.Length)
			{
				if (data[i] != 0xFF) { i++; continue; }
				byte marker = data[i + 1];
				int length = (data[i + 2] << 8) | data[i + 3];
				bool start_of_frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (start_of_frame)
				{
					height = (data[i + 5] << 8) | data[i + 6];
					width = (data[i + 7] << 8) | data[i + 8];
					return width > 0 && height > 0;
				}
				i += 2 + length;
			}
			return false;
		}
	}
}
