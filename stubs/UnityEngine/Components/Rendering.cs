// Stand-in for UnityEngine's textures, sprites, renderers, text meshes, canvases, camera and screen
// capture (engine not in the repository): they keep the values the scripts set; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	/// <summary>Keeps its size and its pixels (clear until set). LoadImage takes the size from a PNG or
	/// JPEG header and does not decode the pixels; EncodeToJPG writes the pixels as a PNG (no JPEG
	/// encoder here).</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) { Resize(width, height); }

		public bool Resize(int width, int height)
		{
			this.width = width; this.height = height; pixels = new Color[width * height];
			return true;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }
		public void Apply() { }

		public bool LoadImage(byte[] data)
		{
			int w = 0, h = 0;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = BigEndian(data, 16, 4); h = BigEndian(data, 20, 4);
			}
			else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				// JPEG: walk the segments to the first start-of-frame marker (C0..CF but C4, C8, CC).
				for (int i = 2; i + 9 < data.Length && data[i] == 0xFF;)
				{
					int m = data[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = BigEndian(data, i + 5, 2); w = BigEndian(data, i + 7, 2); break; }
					i += 2 + BigEndian(data, i + 2, 2);
				}
			}
			return w > 0 && h > 0 && Resize(w, h);
		}

		public byte[] EncodeToJPG(int quality)
		{
			// 8-bit RGB rows, bottom row first in the pixels, top row first in the file.
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + 3 * width];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
					{
						Color c = pixels[y * width + x];
						row[1 + 3 * x] = Byte(c.r); row[2 + 3 * x] = Byte(c.g); row[3 + 3 * x] = Byte(c.b);
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			Put(header, 0, width); Put(header, 4, height); header[8] = 8; header[9] = 2;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte Byte(float v) { return (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255); }

		static int BigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
			return v;
		}

		static void Put(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			var n = new byte[4];
			Put(n, 0, data.Length); s.Write(n, 0, 4);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
			}
			Put(n, 0, (int)~crc); s.Write(n, 0, 4);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture };
		}
	}

	public class Renderer : Component
	{
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	/// <summary>An orthographic camera looking down the z axis, orthographicSize world units from the
	/// centre to the top of the screen. Camera.main is the first active camera in the scene.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float pixelsPerUnit = Screen.height / (2f * orthographicSize);
			return new Vector3((position.x - c.x) * pixelsPerUnit + Screen.width / 2f,
				(position.y - c.y) * pixelsPerUnit + Screen.height / 2f, position.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float unitsPerPixel = 2f * orthographicSize / Screen.height;
			return new Vector3(c.x + (position.x - Screen.width / 2f) * unitsPerPixel,
				c.y + (position.y - Screen.height / 2f) * unitsPerPixel, c.z + position.z);
		}
	}

	/// <summary>Nothing is drawn, so a capture is a blank (black) PNG of Screen.width x Screen.height,
	/// written under Application.persistentDataPath as on a phone.</summary>
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename)
		{
			byte[] png = new Texture2D(Screen.width, Screen.height).EncodeToJPG(100);
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), png);
		}
	}
}
