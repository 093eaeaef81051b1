using UnityEngine;

/// <summary>
/// Rescales a readable texture in place.
/// </summary>
public static class TextureScale
{
	/// <summary>
	/// Each new pixel blends the four source pixels around its place in the old texture.
	/// </summary>
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] source = tex.GetPixels();
		int width = tex.width;
		int height = tex.height;
		Color[] result = new Color[newWidth * newHeight];
		float xRatio = newWidth > 1 ? (width - 1f) / (newWidth - 1f) : 0f;
		float yRatio = newHeight > 1 ? (height - 1f) / (newHeight - 1f) : 0f;

		for (int y = 0; y < newHeight; y++)
		{
			float fy = y * yRatio;
			int y0 = (int)fy;
			int y1 = Mathf.Min(y0 + 1, height - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float fx = x * xRatio;
				int x0 = (int)fx;
				int x1 = Mathf.Min(x0 + 1, width - 1);
				Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], fx - x0);
				Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], fx - x0);
				result[y * newWidth + x] = Color.Lerp(bottom, top, fy - y0);
			}
		}

		tex.Resize(newWidth, newHeight);
		tex.SetPixels(result);
		tex.Apply();
	}
}
