// Stand-in for the game engine's Texture2D: a pixel grid kept in memory. SetPixels/GetPixels work on it,
// EncodeToPNG writes a real PNG of it. LoadImage reads a PNG's or JPEG's size from its header and
// gives a blank (transparent) image of that size: no image is decoded here (placeholder art).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		int m_width;
		int m_height;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			resize(width, height);
		}

		public TextureFormat format { get; private set; }
		public override int width { get { return m_width; } set { } }
		public override int height { get { return m_height; } set { } }

		void resize(int width, int height)
		{
			m_width = Math.Max(0, width);
			m_height = Math.Max(0, height);
			m_pixels = new Color[m_width * m_height];
		}

		public Color GetPixel(int x, int y)
		{
			if (m_width == 0 || m_height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_width - 1);
			y = Mathf.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			m_pixels[y * m_width + x] = color;
		}

		public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_pixels, m_pixels.Length);
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		public bool Resize(int width, int height)
		{
			resize(width, height);
			return true;
		}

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

		public byte[] EncodeToPNG()
		{
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				byte[] header = new byte[13];
				write_int(header, 0, m_width);
				write_int(header, 4, m_height);
				header[8] = 8;   // bit depth
				header[9] = 6;   // RGBA
				write_chunk(png, "IHDR", header);

				using (MemoryStream raw = new MemoryStream())
				{
					using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
					{
						// The engine's rows go bottom-up; a PNG's go top-down.
						for (int y = m_height - 1; y >= 0; y--)
						{
							z.WriteByte(0);
							for (int x = 0; x < m_width; x++)
							{
								Color32 c = m_pixels[y * m_width + x];
								z.WriteByte(c.r);
								z.WriteByte(c.g);
								z.WriteByte(c.b);
								z.WriteByte(c.a);
							}
						}
					}
					write_chunk(png, "IDAT", raw.ToArray());
				}
				write_chunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		static void write_int(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void write_chunk(Stream stream, string type, byte[] data)
		{
			byte[] length = new byte[4];
			write_int(length, 0, data.Length);
			stream.Write(length, 0, 4);
			byte[] type_bytes = System.Text.Encoding.ASCII.GetBytes(type);
			stream.Write(type_bytes, 0, 4);
			stream.Write(data, 0, data.Length);
			uint crc = crc32(type_bytes, 0xFFFFFFFFu);
			crc = crc32(data, crc) ^ 0xFFFFFFFFu;
			byte[] crc_bytes = new byte[4];
			write_int(crc_bytes, 0, (int)crc);
			stream.Write(crc_bytes, 0, 4);
		}

		static uint crc32(byte[] data, uint crc)
		{
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}
	}
}
